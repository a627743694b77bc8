// Stand-in for the Adjust attribution SDK (com.adjust.sdk), a plain stand-in: nothing is sent;
// tracked events are recorded in Adjust.TrackedEvents.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken { get; }
        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
    }

    public static class Adjust
    {
        /// <summary>Recorded event tokens, in order.</summary>
        public static readonly List<string> TrackedEvents = new List<string>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null) return;
            TrackedEvents.Add(adjustEvent.eventToken);
            Debug.Log("Adjust: event " + adjustEvent.eventToken);
        }
    }
}
