/*
 * Answers the back button with a localized quit confirmation dialog, unless the most recent
 * DoozyUI navigation history entry lists elements to hide. Confirming saves, clears the Firebase
 * initialized flag and quits the application.
 */
using UnityEngine;

namespace MelteVan
{
    public class GameManager_GameQuit : MonoBehaviour
    {
        void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventBackButtonClicked += ShowQuitDialog;
        }
        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventBackButtonClicked -= ShowQuitDialog;
        }
        void ShowQuitDialog()
        {
            // Returns without a dialog when the latest navigation entry has any elements to hide.
            if(DoozyUI.UINavigation.GetLastItemFromNavigationHistory().hide.Count > 0 )
            {
                return;
            }

            DialogSettings dialogSettings = new DialogSettings()
            {
                titleText = I2.Loc.ScriptLocalization.Buttons.Quit,
                dialogText = I2.Loc.ScriptLocalization.Dialogs.Confirm_quit,
                leftButtonCallBack = DialogConfirmed,
                leftButtonColor = Colors.orange,
                leftButtonText = I2.Loc.ScriptLocalization.Buttons.Yes,
                button2Color = Colors.green,
                rightButtonText = I2.Loc.ScriptLocalization.Buttons.No
            };
            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(dialogSettings);
        }
        void DialogConfirmed()
        {
            // Saving is requested before the flag is cleared and the application quits.
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();
            IntegrationManager_Master.FirebaseInitialized = false;
            Application.Quit();
        }
    }
}
