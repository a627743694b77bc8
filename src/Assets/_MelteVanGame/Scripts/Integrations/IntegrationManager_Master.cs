/*
 * Acts as one event hub for ad, offerwall and analytics integrations. Game code calls the
 * CallEvent methods, and each raises the matching event for whatever handlers are subscribed,
 * doing nothing when there are none. Awake makes sure an IntegrationManager_TapDaq component is on
 * the same GameObject. That component subscribes to the rewarded, interstitial and offerwall show
 * events in its OnEnable, and RewardedVideoReady reads its state through the singleton Instance.
 */
using System;
using System.Collections.Generic;
using EasyMobile;
using Firebase;
using UnityEngine;

namespace MelteVan
{
    public class IntegrationManager_Master : Singleton<IntegrationManager_Master>
    {
        public static bool FirebaseInitialized;
        public static FirebaseApp FirebaseApp;
        private IntegrationManager_TapDaq integrationManagerTapDaq;

        /// <summary>
        /// Static, so callers need no reference to the manager. It is true only when the TapDaq
        /// component's rewarded video is not locked and AdManager reports the rewarded tag ready.
        /// </summary>
        public static bool RewardedVideoReady
        {
            get { return Instance.integrationManagerTapDaq.RewardedVideoReady; }
        }

        /// <summary>
        /// Handlers receive the caller's callback. The TapDaq component stores it and invokes it
        /// with the reward amount once a reward is validated.
        /// </summary>
        public event Action<Action<int>> EventShowRewardedVideo;

        public event Action EventShowInterstitialVideo;
        public event Action<string> EventSendAdjustEvent;

        public event Action<decimal, string, Dictionary<string, object>> EventFacebookLogPurchase;

        public event Action<string> EventFacebookLogEvent;

        public event Action EventShowOfferwall;

        public event Action EventAdsClosed;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            integrationManagerTapDaq = GetComponent<IntegrationManager_TapDaq>();

            // Reuses a component that is already attached, so calling this again does not add a
            // second TapDaq manager to the GameObject.
            if (integrationManagerTapDaq == null)
            {
                integrationManagerTapDaq = gameObject.AddComponent<IntegrationManager_TapDaq>();
            }
        }

        public void CallEventShowRewardedVideo(Action<int> successCallback)
        {
            EventShowRewardedVideo?.Invoke(successCallback);
        }

        public void CallEventShowInterstitialVideo()
        {
            EventShowInterstitialVideo?.Invoke();
        }

        public void CallEventShowOfferwall()
        {
            EventShowOfferwall?.Invoke();
        }

        public void CallEventAdsClosed()
        {
            EventAdsClosed?.Invoke();
        }

        public void CallEventSendAdjustEvent(string eventToken)
        {
            Debug.Log($"EventSendAdjustEvent is null = {EventSendAdjustEvent == null}");
            EventSendAdjustEvent?.Invoke(eventToken);
        }

        public void CallEventFacebookLogPurchase(decimal priceAmount, string priceCurrency,
            Dictionary<string, object> iapParameters)
        {
            EventFacebookLogPurchase?.Invoke(priceAmount, priceCurrency, iapParameters);
        }

        public void CallEventFacebookLogEvent(string eventName)
        {
            EventFacebookLogEvent?.Invoke(eventName);
        }
    }
}
