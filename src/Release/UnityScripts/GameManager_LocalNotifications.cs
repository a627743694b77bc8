/*
 * Schedules device local notifications when the master raises EventSendLocalNotification, and
 * clears previously scheduled ones each time the component is created. Nothing is scheduled while
 * the saved notifications setting is off. Otherwise a notification is sent as repeating, as
 * one-shot, or as one-shot with actions, depending on its fields.
 */
using UnityEngine;

namespace MelteVan
{
    public class GameManager_LocalNotifications : MonoBehaviour
    {
        void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventSendLocalNotification += SendNotification;
        }
        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventSendLocalNotification -= SendNotification;
        }
        void Awake()
        {
            // global:: resolves LocalNotification outside the MelteVan namespace. All pending
            // notifications are cleared when the component is created.
            global::LocalNotification.ClearNotifications();
        }

        public  void SendNotification(Notification notification)
        {
            // The setting blocks every kind of notification, repeating ones included.
            if (!GameState.saveData.notifications)
            {
                Log.Message("Notifications disabled");
                return;
            }

            if (notification.repeating)
            {
                Log.DebugLog("Send repeating notification");
                // The repeating call passes timeOut and leaves actions out, even when actions are
                // set.
                global::LocalNotification.SendRepeatingNotification(notification.id, notification.delay, notification.timeOut,
                    notification.title, notification.text, notification.color, notification.sound, notification.vibrate, notification.lights,
                    notification.bigIconName, notification.soundName, notification.channel);
            }
            else
            {
                Log.DebugLog("Send notification");
                // A null actions field selects the overload without actions; a non-null one passes
                // them through.
                if (notification.actions == null)
                {
                    global::LocalNotification.SendNotification(notification.id, notification.delay, notification.title,
                    notification.text, notification.color, notification.sound, notification.vibrate, notification.lights, notification.bigIconName,
                    notification.soundName, notification.channel);
                }
                else
                {
                    global::LocalNotification.SendNotification(notification.id, notification.delay, notification.title,
                    notification.text, notification.color, notification.sound, notification.vibrate, notification.lights, notification.bigIconName,
                    notification.soundName, notification.channel, notification.actions);
                }
            }
        }

        public  void OnAction(string identifier)
        {
            // Only logs the identifier it receives.
            Debug.Log("Got action " + identifier);
        }
    }
}
