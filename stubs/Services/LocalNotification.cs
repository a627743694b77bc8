// Stand-in for the Android local notification plugin (global class LocalNotification), a plain
// stand-in: nothing is scheduled on a device; notifications sent are recorded in LocalNotification.Sent.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    /// <summary>A button shown on a notification.</summary>
    public class Action
    {
    }

    public class Record
    {
        public int id;
        public long delayMs;
    }

    /// <summary>Recorded notifications (ClearNotifications clears the shown ones, not this record).</summary>
    public static readonly List<Record> Sent = new List<Record>();

    public static void ClearNotifications() { }

    public static int SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound = true,
        bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default",
        params Action[] actions) => Add(id, delayMs, 0, false, title);

    public static int SendRepeatingNotification(int id, long delayMs, long timeoutMs, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null,
        string channel = "default", params Action[] actions) => Add(id, delayMs, timeoutMs, true, title);

    static int Add(int id, long delayMs, long timeoutMs, bool repeating, string title)
    {
        Sent.Add(new Record { id = id, delayMs = delayMs });
        Debug.Log($"LocalNotification {id}: '{title}' in {delayMs} ms" + (repeating ? $", every {timeoutMs} ms" : ""));
        return id;
    }
}
