/*
 * Fills in and shows the shared two-button confirmation window from a DialogSettings object passed
 * through GameManager_Master's event. The old button listeners are cleared on each call, and then
 * the texts, optional top colors and click handlers are set. Each button hides the window and pops
 * the UI navigation history before running its callback, if it has one. Because the callback runs
 * after the hide, a callback may reopen the same window with new settings.
 */
using UnityEngine;
using UnityEngine.Events;
using DoozyUI;

namespace MelteVan
{
    public class GameManager_ConfirmationDialog : MonoBehaviour
    {

        ConfirmationWindowRefs confirmationWindowRefs;

        UIElement conWinUIElement;

        void OnEnable()
        {
            // The references are looked up before subscribing, so the handler always has the
            // window to fill.
            SetInitialReferences();
            MasterSingleton<GameManager_Master>.Instance.EventShowConfirmationDialog += ShowConfirmationDialog;
        }

        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;
            MasterSingleton<GameManager_Master>.Instance.EventShowConfirmationDialog -= ShowConfirmationDialog;
        }

        void SetInitialReferences()
        {
            confirmationWindowRefs = SceneReferences.GetReference<ConfirmationWindowRefs>();
            conWinUIElement = confirmationWindowRefs.GetComponent<UIElement>();
        }

        void ShowConfirmationDialog(DialogSettings dialogSettings)
        {
            // The window is reused, so the previous dialog's callbacks are removed first;
            // otherwise they would fire as well.
            confirmationWindowRefs.button1.onClick.RemoveAllListeners();
            confirmationWindowRefs.button2.onClick.RemoveAllListeners();
            confirmationWindowRefs.titleText.text = dialogSettings.titleText;
            confirmationWindowRefs.confirmationText.text = dialogSettings.dialogText;
            // The left button is hidden when it has no text. The right button is always shown.
            if (!string.IsNullOrEmpty(dialogSettings.leftButtonText))
            {
                confirmationWindowRefs.button1Text.transform.parent.gameObject.SetActive(true);
                confirmationWindowRefs.button1Text.text = dialogSettings.leftButtonText;
            }
            else
            {
                confirmationWindowRefs.button1Text.transform.parent.gameObject.SetActive(false);
            }
            // A color equal to Color.black leaves the button's current color in place, which may
            // be the one from the previous dialog.
            if (dialogSettings.leftButtonColor != Color.black)
            {
                confirmationWindowRefs.button1Top.color = dialogSettings.leftButtonColor;
            }
            if (dialogSettings.leftButtonCallBack != null)
            {
                confirmationWindowRefs.button1.onClick.AddListener(() => button1Click(dialogSettings.leftButtonCallBack));
            }
            else
            {
                // With no callback, the left button only closes the dialog.
                confirmationWindowRefs.button1.onClick.AddListener(() => button2Click(null));
            }

            confirmationWindowRefs.button2Text.text = dialogSettings.rightButtonText;
            if (dialogSettings.button2Color != Color.black)
            {
                confirmationWindowRefs.button2Top.color = dialogSettings.button2Color;
            }
            if (dialogSettings.rightButtonCallBack != null)
            {
                confirmationWindowRefs.button2.onClick.AddListener(() => button2Click(dialogSettings.rightButtonCallBack));
            }
            else
            {
                confirmationWindowRefs.button2.onClick.AddListener(() => button2Click(null));
            }

            // The window is added to the navigation history before it is shown. Each button click
            // pops it again.
            StaticFunctions.AddNavigationHistory(conWinUIElement);
            UIManager.ShowUiElement(conWinUIElement.elementName, conWinUIElement.elementCategory, true, false);
        }

        void button1Click(UnityAction action)
        {
            // The window is hidden and the history popped before the action runs, so an action
            // that opens this dialog again is not undone.
            UIManager.HideUiElement(conWinUIElement.elementName, conWinUIElement.elementCategory);
            UINavigation.GetLastItemFromNavigationHistory(true);
            if (action != null)
            {
                action();
            }
        }

        void button2Click(UnityAction action)
        {
            // Works the same as button1Click; both buttons close the window the same way.
            UIManager.HideUiElement(conWinUIElement.elementName, conWinUIElement.elementCategory);
            UINavigation.GetLastItemFromNavigationHistory(true);
            if (action != null)
            {
                action();
            }
        }

    }
}
