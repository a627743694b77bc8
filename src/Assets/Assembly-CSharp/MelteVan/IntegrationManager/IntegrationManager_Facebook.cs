/*
 * Initialises the Facebook SDK and reports app activations, purchases and named app events that
 * the master integration manager raises. Initialisation runs on Awake and again whenever the app
 * resumes. Once the SDK is initialised, later calls only signal an activation. If it is not yet
 * initialised, the activation is sent from the init callback instead. Purchase and event handlers
 * are attached only while the component is enabled.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace MelteVan
{
    public class IntegrationManager_Facebook : MonoBehaviour
    {
        private void Awake()
        {
            InitFB();
        }

        private void OnEnable()
        {
            Singleton<IntegrationManager_Master>.Instance.EventFacebookLogPurchase += FacebookLogPurchase;

            Singleton<IntegrationManager_Master>.Instance.EventFacebookLogEvent += SendFacebookEvent;
        }

        private void OnDisable()
        {
            // One early return covers both unsubscriptions when the master singleton is already
            // gone.
            if (Singleton<IntegrationManager_Master>.Instance == null) return;
            Singleton<IntegrationManager_Master>.Instance.EventFacebookLogPurchase -= FacebookLogPurchase;

            Singleton<IntegrationManager_Master>.Instance.EventFacebookLogEvent -= SendFacebookEvent;
        }

        /// <summary>
        /// Unity passes false when the app returns from the background, so each resume counts as a
        /// new activation.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                //app resume
                InitFB();
            }
        }

        /// <summary>
        /// An activation cannot be logged before initialisation, so the uninitialised branch defers
        /// it to OnInitComplete.
        /// </summary>
        private void InitFB()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event

                FB.ActivateApp();
            }
            else
                FB.Init(OnInitComplete, null);
        }

        private void FacebookLogPurchase(decimal priceAmount, string priceCurrency, Dictionary<string, object> iapParameters)
        {
            // The decimal price is narrowed to float before it is passed to LogPurchase. The
            // currency and the parameter dictionary pass through unchanged.
            FB.LogPurchase((float)priceAmount, priceCurrency, iapParameters);
        }

        private void OnInitComplete()
        {
            FB.ActivateApp();

            Debug.Log(string.Format("Facebook OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized));
        }

        private void SendFacebookEvent(string eventName)
        {
            FB.LogAppEvent(eventName);
        }
    }
}
