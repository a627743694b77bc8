// Stand-in for Unity Analytics (UnityEngine.Analytics), a plain stand-in: nothing is sent;
// custom events are recorded in Analytics.Events.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Recorded custom events: (name, data).</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();

        /// <summary>
        /// For a non-empty name this stub always returns Ok. Unity's can also return results such
        /// as AnalyticsDisabled or NotInitialized.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            Events.Add((customEventName, eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>()));
            Debug.Log("Analytics: " + customEventName);
            return AnalyticsResult.Ok;
        }
    }
}
