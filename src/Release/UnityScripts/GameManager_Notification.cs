/*
 * Shows in-game notifications through DoozyUI for two master events. The message text is wrapped
 * in a rich-text color tag built from the given color, then shown with the notification prefab for
 * lifeTime. The title variant passes its title separately and leaves it uncolored.
 */
using UnityEngine;
using DoozyUI;
namespace MelteVan
{
    public class GameManager_Notification : MonoBehaviour
    {
        [SerializeField] protected GameObject notificationPrefab;

        void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventShowNotificationWithTitle += ShowNotificationWithTitle;
            MasterSingleton<GameManager_Master>.Instance.EventShowNotification += ShowNotification;
        }

        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventShowNotificationWithTitle -= ShowNotificationWithTitle;
            MasterSingleton<GameManager_Master>.Instance.EventShowNotification -= ShowNotification;
        }
        void ShowNotificationWithTitle(string titleText, string notificationText, Color color, float lifeTime)
        {
            // Color.red becomes "<color=#FF0000>text</color>"; ToHtmlStringRGB leaves out alpha,
            // so transparency is lost.
            string hexText = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(color), notificationText);
            UIManager.ShowNotification(notificationPrefab, lifeTime, false, titleText, hexText);
        }
        void ShowNotification(string notificationText, Color color, float lifeTime)
        {
            string hexText = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(color), notificationText);
            // Without a title, the colored text is the only string passed to the notification.
            UIManager.ShowNotification(notificationPrefab, lifeTime, false, hexText);
        }
    }
}
