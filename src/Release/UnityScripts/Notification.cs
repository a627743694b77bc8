using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// A local notification handed to GameManager_LocalNotifications; delay and timeOut in milliseconds.
    /// </summary>
    public class Notification
    {
        public int id;
        public long delay;
        public long timeOut;
        public string title;
        public string text;
        public Color32 color = Color.white;
        public bool repeating;
        public bool sound = true;
        public bool vibrate = true;
        public bool lights = true;
        public string bigIconName = "";
        public string soundName;
        public string channel = "default";
        public global::LocalNotification.Action[] actions;
    }
}
