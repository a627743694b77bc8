/*
 * Restarts the current level when the level master raises restart-level. It saves data, disables
 * the game manager's pause component, and then either reloads the active scene if courage remains
 * or returns to the menu without a splash.
 */
using UnityEngine.SceneManagement;

namespace MelteVan
{
    public class LevelManager_RestartGame : UnityEngine.MonoBehaviour
    {
        private GameManager_Courage gameManagerCourage;

        private void OnEnable()
        {
            MasterSingleton<LevelManager_Master>.Instance.EventRestartLevel += RestartLevel;
        }
        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventRestartLevel -= RestartLevel;
        }

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            // Courage is read from the game manager's GameObject, which is looked up in Start.
            gameManagerCourage = MasterSingleton<GameManager_Master>.Instance.GetComponent<GameManager_Courage>();
        }

        private void RestartLevel()
        {
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();

            // With the component disabled, Unity stops calling its per-frame methods while the
            // reload happens.
            MasterSingleton<GameManager_Master>.Instance.GetComponent<GameManager_Pause>().enabled = false;

            if (gameManagerCourage.courageCount > 0)
            {
                // The active scene is reloaded by its build index, with 1f passed as the second
                // argument.
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadScene(SceneManager.GetActiveScene().buildIndex, 1f);
            }
            else
            {
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadSceneWithoutSplash((int)SceneIndex.Menu);
            }
        }
    }
}
