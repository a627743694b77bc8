using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelteVan
{
    public class SpawnDebugObjects : MonoBehaviour
    {
        [SerializeField] protected GameObject socialManagerPrefab;

        private void Awake()
        {
            SpawnSocialManager();
        }

        /// <summary>
        /// Editor only: spawns a SocialManager_Master from the prefab when none exists, except in
        /// the scene at build index 0.
        /// </summary>
        private void SpawnSocialManager()
        {
            if (!Application.isEditor)
            {
                return;
            }
            
            if (FindObjectOfType<SocialManager_Master>() == null)
            {
                if (SceneManager.GetActiveScene().buildIndex > 0)
                {
                    Instantiate(socialManagerPrefab);
                }
            }
        }
    }
}
