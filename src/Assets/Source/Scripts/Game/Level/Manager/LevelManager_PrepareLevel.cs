/*
 * Runs level preparation when the level master raises the prepare event. It applies game settings,
 * initialises the inventory, updates the noob-mode run count, and then activates the level's GUI
 * elements, in that order.
 */
namespace MelteVan
{
    public class LevelManager_PrepareLevel: UnityEngine.MonoBehaviour
    {
        private void OnEnable()
        {
            MasterSingleton<LevelManager_Master>.Instance.EventLevelPrepare += PrepareLevel;
        }

        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventLevelPrepare -= PrepareLevel;
        }

        private void PrepareLevel()
        {
            MasterSingleton<GameManager_Master>.Instance.CallEventApplyGameSettings();
            MasterSingleton<Inventory_Master>.Instance.CallEventInitializeInventory();
            CheckNoobMode();

            SceneReferences.GetReference<LevelGUIElementsRefs>().gameObject.SetActive(true);
        }

        void CheckNoobMode()
        {
            if (UnityEngine.Application.isEditor)
            {
                // In the editor, noob mode is always turned off, so its run count is never used
                // there.
                GameState.saveData.noobModeEnabled = false;
            }

            if (!GameState.saveData.noobModeEnabled) return;

            // Each prepared level uses up one run. For example, with 1 run left the count drops to
            // 0 and the mode is switched off.
            GameState.saveData.noobModeRunsRemaining--;

            if (GameState.saveData.noobModeRunsRemaining <= 0)
                GameState.saveData.noobModeEnabled = false;

        }

    }
}
