using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// The scene's analytics manager: every event is raised as EventSendAnalyticsEvent and handed to
    /// Unity Analytics, and to Firebase Analytics once Firebase is initialised.
    /// </summary>
    public class Analytics_Master : MasterSingleton<Analytics_Master>
    {
        #region Events

        public event Action<string, Dictionary<string, object>> EventSendAnalyticsEvent;

        public void CallEventSendAnalyticsEvent(string eventName)
        {
            CallEventSendAnalyticsEvent(eventName, null);
        }

        public void CallEventSendAnalyticsEvent(string eventName, string parameterName, object parameterValue)
        {
            CallEventSendAnalyticsEvent(eventName, new Dictionary<string, object> { { parameterName, parameterValue } });
        }

        public void CallEventSendAnalyticsEvent(string eventName, Dictionary<string, object> parameters)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            EventSendAnalyticsEvent?.Invoke(eventName, parameters);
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
            switch (value)
            {
                case int intValue:
                    return new Parameter(name, intValue);
                case long longValue:
                    return new Parameter(name, longValue);
                case float floatValue:
                    return new Parameter(name, floatValue);
                case double doubleValue:
                    return new Parameter(name, doubleValue);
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
