/*
 * Starts each level in two phases. When any scene finishes loading, it toggles pause, hides the
 * characters, and raises the prepare and before-start events in that order. Later, when the level
 * master raises level-started, it hooks the potion panel dropdown, restarts one achievement and
 * shows the characters again. The characters therefore stay inactive for the whole gap between
 * loading and the start of play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelteVan
{
    public class LevelManager_LevelLoaded : MonoBehaviour
    {
        // ----------------------------------------
        // MonoBehaviour functions
        // ----------------------------------------

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
            MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted += StartLevel;
        }
        private void OnDisable()
        {
            // SceneManager.sceneLoaded is a static event, so it is released before the master null
            // check. It then gets removed even when the master is already gone.
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;

            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted -= StartLevel;
        }

        // ----------------------------------------
        // Level load
        // ----------------------------------------

        private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            // OnLevelFinishedLoading fires for every scene loaded while this component is enabled,
            // additive loads included. Prepare always comes before before-start, so prepare
            // listeners such as the inventory setup run first.
            MasterSingleton<GameManager_Master>.Instance.CallEventTogglePause();
            EnableCharacters(false);
            MasterSingleton<LevelManager_Master>.Instance.CallEventLevelPrepare();
            MasterSingleton<LevelManager_Master>.Instance.CallEventLevelBeforeStart();
        }
        private void RebuildTerrains()
        {
            // Rebuilds every Ferr2DT path terrain found in the scene. A terrain with no material
            // gets an error logged with its GameObject as the context, and it is skipped instead
            // of built.
            Ferr2DT_PathTerrain[] pathTerrains = FindObjectsOfType<Ferr2DT_PathTerrain>();
            foreach (Ferr2DT_PathTerrain pathTerrain in pathTerrains)
            {
                if (pathTerrain.TerrainMaterial == null)
                {
                    Debug.LogError(pathTerrain.name + " : no terrain material", pathTerrain.gameObject);
                    continue;
                }

                pathTerrain.Build(true);
            }
        }

        private void EnableCharacters(bool isEnabled)
        {
            // Without a player, nothing is toggled, not even the dragon.
            if (MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.gameObject.SetActive(isEnabled);

            // The dragon is only touched when the settings allow it and it exists. With
            // disableDragon set, it keeps whatever active state it already had.
            if (!Settings.gameSettings.disableDragon && MasterSingleton<Dragon_Master>.Instance != null)
                MasterSingleton<Dragon_Master>.Instance.gameObject.SetActive(isEnabled);

            // Only enabling raises the inventory-changed event, so listeners refresh against the
            // now-active characters.
            if (isEnabled)
                MasterSingleton<Inventory_Master>.Instance.CallEventInventoryItemChanged();
        }

        // ----------------------------------------
        // Level start
        // ----------------------------------------

        private void StartLevel()
        {
            var gameManagerPotions = MasterSingleton<GameManager_Master>.Instance.GetComponent<GameManager_Potions>();
            var settingsWindowRefs = SceneReferences.GetReference<SettingsWindowRefs>();
            // A listener is added each time StartLevel runs, and none is removed here.
            settingsWindowRefs.potionPanelPositionDropdown.onValueChanged.AddListener(gameManagerPotions.OnDropDownValueChanged);

            RestartAchievements();

            EnableCharacters(true);
        }
        private void RestartAchievements()
        {
            // Sends a restart for the achievement named "Stone Head" at every level start.
            MasterSingleton<Achievements_Master>.Instance.CallEventRestartAchievement("Stone Head");
        }
    }
}
