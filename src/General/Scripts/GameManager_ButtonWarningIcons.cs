/*
 * Shows and hides the notification badges on the shop and alchemy buttons in response to
 * GameManager_Master events. Showing a badge picks a random localization term from that button's
 * serialized list, writes it into the badge text and activates the text's parent object. Hiding
 * deactivates that parent, either right away or after a real-time delay run in a coroutine. Awake
 * hides both badges, so each one starts hidden until its show event fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using Random = UnityEngine.Random;

namespace MelteVan
{
    public class GameManager_ButtonWarningIcons : MonoBehaviour
    {
        /// <summary>
        /// Localization terms; one is picked at random each time the badge is shown.
        /// </summary>
        [SerializeField] protected string[] shopNotificationsTerms;
        [SerializeField] protected string[] alchemyNotificationsTerms;

        ButtonsPanelRefs buttonsPanelRefs;

        void Awake()
        {
            buttonsPanelRefs = SceneReferences.GetReference<ButtonsPanelRefs>();
            // Returns without hiding anything when the scene has no buttons panel.
            if (buttonsPanelRefs == null) return;
            HideAllIcons();
        }

        void OnEnable()
        {
            // Each button has its own show and hide pair. The alchemy hide event passes a delay,
            // and the shop hide event does not.
            MasterSingleton<GameManager_Master>.Instance.EventShowShopNotification += ShowShopNotification;
            MasterSingleton<GameManager_Master>.Instance.EventHideShopNotification += HideShopNotification;
            
            MasterSingleton<GameManager_Master>.Instance.EventShowAlchemyNotification += ShowAlchemyNotification;
            MasterSingleton<GameManager_Master>.Instance.EventHideAlchemyNotification += HideAlchemyNotification;
        }

        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;
            MasterSingleton<GameManager_Master>.Instance.EventShowShopNotification -= ShowShopNotification;
            MasterSingleton<GameManager_Master>.Instance.EventHideShopNotification -= HideShopNotification;
            
            MasterSingleton<GameManager_Master>.Instance.EventShowAlchemyNotification -= ShowAlchemyNotification;
            MasterSingleton<GameManager_Master>.Instance.EventHideAlchemyNotification -= HideAlchemyNotification;
        }

        void ShowShopNotification()
        {
            ShowNotification(buttonsPanelRefs.shopButton.notificationText, shopNotificationsTerms);
        }

        void ShowAlchemyNotification()
        {
            ShowNotification(buttonsPanelRefs.alchemyButton.notificationText, alchemyNotificationsTerms);
        }

        void HideShopNotification()
        {
            // Goes through the same coroutine with a zero delay, so both hide paths behave alike.
            StartCoroutine(DisableNotificationAfterDelay(0f, buttonsPanelRefs.shopButton.notificationText));
        }

        /// <summary>
        /// The delay comes from the event's caller and is counted in real seconds.
        /// </summary>
        void HideAlchemyNotification(float delay)
        {
            StartCoroutine(DisableNotificationAfterDelay(delay, buttonsPanelRefs.alchemyButton.notificationText));
        }

        void HideAllIcons()
        {
            HideNotification(buttonsPanelRefs.shopButton.notificationText);
            HideNotification(buttonsPanelRefs.alchemyButton.notificationText);
        }

        IEnumerator DisableNotificationAfterDelay(float delay, TMP_Text text)
        {
            // Real time is used, so the delay still elapses when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(delay);
            HideNotification(text);
        }

        void ShowNotification(TMP_Text notificationText, string[] terms = null)
        {
            // The integer Random.Range excludes its upper bound, so three terms give an index of
            // 0, 1 or 2. The term converts to a LocalizedString, whose value is then written to
            // the text.
            LocalizedString term = terms[Random.Range(0, terms.Length)];
            notificationText.text = term;
            // The text's parent is the badge object that is toggled. HideNotification deactivates
            // this same object.
            notificationText.transform.parent.gameObject.SetActive(true);
        }

        void HideNotification(TMP_Text notificationText)
        {
            notificationText.transform.parent.gameObject.SetActive(false);
        }
    }
}
