/*
 * Counts opened chests toward a quest. Each chest-opened event from the level manager adds 1
 * through Quest_Master's increment event, which Quest_Config turns into progress.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Quest_Master))]
    public class Quest_Chest : MonoBehaviour
    {
        private Quest_Master questMaster;

        private void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<LevelManager_Master>.Instance.EventChestOpened += ChestOpened;
        }

        private void OnDisable()
        {
            // The level manager singleton may already be gone during teardown, so unsubscribing is
            // skipped then.
            if (MasterSingleton<LevelManager_Master>.Instance != null)
            {
                MasterSingleton<LevelManager_Master>.Instance.EventChestOpened -= ChestOpened;
            }
        }

        private void SetInitialReferences()
        {
            questMaster = GetComponent<Quest_Master>();
        }

        private void ChestOpened()
        {
            questMaster.CallEventIncrementValue(1);
        }
    }
}
