/*
 * Forwards Adjust event tokens raised through the master integration manager to the Adjust SDK. It
 * subscribes while the component is enabled and unsubscribes on disable.
 */
using UnityEngine;

namespace MelteVan
{
    public class IntegrationManager_Adjust : MonoBehaviour
    {
        private void OnEnable()
        {
            Singleton<IntegrationManager_Master>.Instance.EventSendAdjustEvent += SendAdjustEvent;
        }

        private void OnDisable()
        {
            // During shutdown the singleton may already be destroyed, so it unsubscribes only when
            // an instance is still there.
            if (Singleton<IntegrationManager_Master>.Instance != null) Singleton<IntegrationManager_Master>.Instance.EventSendAdjustEvent -= SendAdjustEvent;
        }

        /// <summary>
        /// Builds a fresh AdjustEvent from the token for every call, then logs which token was
        /// tracked.
        /// </summary>
        private void SendAdjustEvent(string eventToken)
        {
            com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent(eventToken));
            Debug.Log("Adjust event " + eventToken + " tracked");
        }
    }
}
