/*
 * Sends custom events to Unity Analytics and, once IntegrationManager_Master reports Firebase
 * initialised, to Firebase Analytics as well. The three public overloads all reduce to a name plus
 * a parameter dictionary. The private sender hands that dictionary to Unity as it is and converts
 * it pair by pair for Firebase. Events sent before Firebase is initialised reach Unity only.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// The scene's analytics manager: every event is handed to Unity Analytics, and to Firebase Analytics
    /// once Firebase is initialised.
    /// </summary>
    public class Analytics_Master : MasterSingleton<Analytics_Master>
    {
        #region Events

        public void CallEventSendAnalyticsEvent(string eventName)
        {
            // Passes null, which the dictionary overload turns into an empty parameter set.
            CallEventSendAnalyticsEvent(eventName, null);
        }

        public void CallEventSendAnalyticsEvent(string eventName, string parameterName, object parameterValue)
        {
            // Wraps the single pair in a new dictionary; a null parameterName makes the
            // dictionary's Add throw.
            CallEventSendAnalyticsEvent(eventName, new Dictionary<string, object> { { parameterName, parameterValue } });
        }

        public void CallEventSendAnalyticsEvent(string eventName, Dictionary<string, object> parameters)
        {
            // Ensures a dictionary so the Select over it below always has one to enumerate.
            parameters = parameters ?? new Dictionary<string, object>();
            SendAnalyticsEvent(eventName, parameters);
        }

        #endregion

        #region Methods

        private void SendAnalyticsEvent(string eventName, Dictionary<string, object> parameters)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);

            if (IntegrationManager_Master.FirebaseInitialized)
            {
                FirebaseAnalytics.LogEvent(eventName, parameters.Select(p => ToFirebaseParameter(p.Key, p.Value)).ToArray());
            }
        }

        private static Parameter ToFirebaseParameter(string name, object value)
        {
            // Only int keeps a numeric Firebase parameter; any other value is sent as its ToString
            // text, e.g. 7L becomes "7", and null becomes an empty string.
            switch (value)
            {
                case int intValue:
                    return new Parameter(name, intValue);
                default:
                    return new Parameter(name, value == null ? string.Empty : value.ToString());
            }
        }

        #endregion
    }
}

namespace MelteVan.Analytics
{
    /// <summary>
    /// The project's analytics namespace (named by Shop_Master and Shop_IAP); its events go through Analytics_Master.
    /// </summary>
    internal static class AnalyticsNamespace
    {
    }
}
