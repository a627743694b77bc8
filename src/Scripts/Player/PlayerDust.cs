/*
 * Spawns short-lived dust effects at either of the player's feet. Each one is rotated about the z
 * axis by a caller-given angle in degrees and parented under the level's temporary container.
 */
using UnityEngine;

namespace MelteVan
{
    public class PlayerDust : MonoBehaviour
    {
        public Transform leftFoot;
        public Transform rightFoot;

        private const float destroyTime = 2f;

        private GameObject dustPrefab;

        // REFERENCES
        private LevelElementsRefs levelElementsRefs;

        private void Awake()        
        {
            levelElementsRefs = SceneReferences.GetReference<LevelElementsRefs>();
        }

        /// <summary>
        /// The prefab is fetched here in Start, so the spawn methods rely on Start having run
        /// first.
        /// </summary>
        private void Start()
        {
            dustPrefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.Dust);
        }

        public void SpawnDustUnderLeftFoot(float angle)
        {
            // Each puff is handed to Recycle after destroyTime, which is 2 seconds.
            dustPrefab.Spawn(levelElementsRefs.tempParent.transform, leftFoot.position, Quaternion.Euler(0, 0, angle)).Recycle(destroyTime);
        }

        public void SpawnDustUnderRightFoot(float angle)
        {
            dustPrefab.Spawn(levelElementsRefs.tempParent.transform, rightFoot.position, Quaternion.Euler(0, 0, angle)).Recycle(destroyTime);
        }
    }
}
