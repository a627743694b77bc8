// Stand-in for the Adjust attribution SDK (com.adjust.sdk), a plain stand-in: nothing is sent;
// tracked events are logged.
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
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null) return;
            Debug.Log("Adjust: event " + adjustEvent.eventToken);
        }
    }
}
