/*
 * Applies the game-wide settings when GameManager_Master raises its apply-settings event. The
 * handler sets the event system's drag threshold and spawns one battle text off-screen, recycling
 * it a second later. It then resets the play window's buttons and can move the player to a custom
 * spawn point or deactivate the dragon. Last, it destroys every potion item found in the scene.
 * The level references are fetched in Awake, so the event must not fire before Awake has run.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

namespace MelteVan
{
    public class GameManager_ApplyGameSettings : MonoBehaviour
    {

        /// <summary>
        /// Holds the parent transform that the throwaway battle text is spawned under.
        /// </summary>
        LevelElementsRefs levelElementsRefs;

        void Awake()
        {
            levelElementsRefs = SceneReferences.GetReference<LevelElementsRefs>();
        }

        void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventApplyGameSettings += ApplyGameSettings;
        }

        void OnDisable()
        {
            // On shutdown or scene unload the master can be destroyed before this component, so
            // unsubscribing from a missing instance is skipped.
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;
            MasterSingleton<GameManager_Master>.Instance.EventApplyGameSettings -= ApplyGameSettings;
        }

        void ApplyGameSettings()
        {
            // The order matters only in that the potion removal runs after the player and dragon
            // changes.
            UpdateDragThreshold();
            CacheTextMeshPro();
            SetUpPlayWindow();
            // The player is moved only when the setting asks for it; otherwise it keeps its scene
            // position.
            if(Settings.gameSettings.spawnPlayerInCustomPoint)
                MasterSingleton<Player_Master>.Instance.transform.position = GameReferences.playerSpawnPoint.position;
            // The dragon is deactivated, not destroyed, and only when one exists.
            if (Settings.gameSettings.disableDragon && MasterSingleton<Dragon_Master>.Instance != null) {
                MasterSingleton<Dragon_Master>.Instance.gameObject.SetActive(false);
            }
            RemoveAllPotions();
        }

        void UpdateDragThreshold()
        {
            EventSystem.FindObjectOfType<EventSystem>().pixelDragThreshold = Settings.gameSettings.dragThreshold;
        }

        void CacheTextMeshPro()
        {
            // Spawned at x = -100 under the temp parent, which places it away from the play area.
            GameObject tempTMP = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.BattleText).Spawn(levelElementsRefs.tempParent.transform, new Vector3(-100, 0, 0));
            tempTMP.Recycle(1f);
        }

        void RemoveAllPotions()
        {
            var potionsAll = FindObjectsOfType<Item_Data>();
            foreach (var item in potionsAll)
            {
                // Only items whose stack holds a potion are destroyed; any other Item_Data stays
                // in the scene.
                if (item.itemStack.item.itemType == ItemTypes.Potion)
                    Destroy(item.gameObject);
            }
        }

        void SetUpPlayWindow()
        {
            var scrollRefs = SceneReferences.GetReference<PlayWindowRefs>();
            scrollRefs.resultsScroll.episodeText.text = GameState.GetEpisodeName();
            scrollRefs.buttonsPanel.SetActive(true);
            // The parent objects are hidden, not the buttons themselves, so each button's
            // container disappears with it.
            scrollRefs.nextLevelButton.transform.parent.gameObject.SetActive(false);
            scrollRefs.shareButton.transform.parent.gameObject.SetActive(false);
            scrollRefs.playAgainButton.transform.parent.gameObject.SetActive(false);
        }
    }
}
