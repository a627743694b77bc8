/*
 * Decides how a level begins once the scene is set up. If the game settings hide the prepare
 * window, Start hides the objectives window, raises level-started, clears the pause flag, unpauses
 * and marks the game as playing. Otherwise it raises the start-level-charges event through
 * StartLevelCharges. The objectives window references are taken in OnEnable, so they are ready
 * before Start uses them.
 */
using DoozyUI;
using UnityEngine;

namespace MelteVan
{
    public class LevelManager_LevelObjectives : MonoBehaviour
    {
        private ObjectivesWindowRefs objectivesWindow;
        private UIElement objectivesElement;

        // ----------------------------------------
        // MonoBehaviour functions
        // ----------------------------------------

        private void OnEnable()
        {
            SetInitialReferences();
        }
        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance == null) return;
        }

        private void Start()
        {
            if (Settings.gameSettings.hidePrepareWindow)
            {
                // Hiding the objectives element here keeps it from showing when play starts at
                // once.
                UIManager.HideUiElement(objectivesElement.elementName, objectivesElement.elementCategory, true);
                MasterSingleton<LevelManager_Master>.Instance.CallEventLevelStarted();
                // The static pause flag is cleared before the unpause event is raised, so
                // listeners see the game as unpaused.
                GameManager_Pause.gamePaused = false;
                MasterSingleton<GameManager_Master>.Instance.CallEventUnPause();
                MasterSingleton<GameManager_Master>.Instance.gamePlaying = true;
            }
            else
            {
                StartLevelCharges();
            }
        }

        private void SetInitialReferences()
        {
            objectivesWindow = SceneReferences.GetReference<ObjectivesWindowRefs>();
            objectivesElement = objectivesWindow.GetComponent<UIElement>();
        }

        // ----------------------------------------
        // Objectives window
        // ----------------------------------------

        private void StartLevelCharges()
        {
            // Removing itself first means that, when this is wired to the continue button, a click
            // raises the event only once.
            objectivesWindow.continueButton.OnClick.RemoveListener(StartLevelCharges);
            MasterSingleton<LevelManager_Master>.Instance.CallEventStartLevelCharges();
        }
        private void ShowObjectivesWindow()
        {
            // Shows the objectives window through its UIElement name and category. The third
            // argument is true, the same as in the hide call in Start.
            UIManager.ShowUiElement(objectivesElement.elementName, objectivesElement.elementCategory, true);
        }
    }
}
