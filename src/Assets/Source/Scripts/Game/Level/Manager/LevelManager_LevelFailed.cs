/*
 * Ends the run on screen when the level master raises its level-failed event. The handler saves
 * data, destroys the scroll shown in the info panel, disables the player and dragon, retitles the
 * play window and shows it, then asks the level master to show the results. It is subscribed in
 * OnEnable, but its panel references are looked up in Start, so the failed event has to come after
 * Start has run.
 */
using DoozyUI;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    public class LevelManager_LevelFailed : MonoBehaviour
    {
        /// <summary>
        /// Play window whose title text and UIElement are used to present the end-of-run screen.
        /// </summary>
        private PlayWindowRefs playWindowRefs;
        private InfoPanelRefs infoPanel;

        // ----------------------------------------
        // MonoBehaviour functions
        // ----------------------------------------

        private void OnEnable()
        {
            MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed += LevelFail;
        }
        private void OnDisable()
        {
            // During scene teardown the master may already be destroyed, so unsubscribing is
            // skipped in that case.
            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed -= LevelFail;
        }

        private void Start()
        {
            SetInitialReferences();
        }

        // ----------------------------------------
        // Initial setup
        // ----------------------------------------

        private void SetInitialReferences()
        {
            playWindowRefs = SceneReferences.GetReference<PlayWindowRefs>();
            infoPanel = SceneReferences.GetReference<InfoPanelRefs>();
            CheckAsserts();
        }
        private void CheckAsserts()
        {
        }

        // ----------------------------------------
        // Level fail
        // ----------------------------------------

        private void LevelFail()
        {
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();

            // The info panel's active scroll is told to destroy itself so it no longer shows over
            // the end-of-run screen.
            infoPanel.activeScroll.CallEventDestroyScroll();

            KillPlayer();

            playWindowRefs.titleText.text = I2.Loc.ScriptLocalization.Unsorted.RunIsOver;

            // The window is shown through its UIElement name and category, so the UIElement has to
            // sit on the same GameObject as PlayWindowRefs.
            var uiElement = playWindowRefs.GetComponent<UIElement>();
            UIManager.ShowUiElement(uiElement.elementName, uiElement.elementCategory);

            // This runs last, after the window is visible. The results component fills in the
            // miles counter in response.
            MasterSingleton<LevelManager_Master>.Instance.CallEventShowLevelResults();
        }

        private void KillPlayer()
        {
            // Both characters are disabled through their masters' events rather than destroyed.
            MasterSingleton<Player_Master>.Instance.CallEventDisablePlayer();
            MasterSingleton<Dragon_Master>.Instance.CallEventDisableDragon();
        }
    }
}
