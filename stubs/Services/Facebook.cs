// Stand-in for the Facebook SDK (Facebook.Unity), a plain stand-in: no Facebook service is reached.
// Init completes at once; app events and purchases are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB: app event " + logEvent);
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters = null)
        {
            Debug.Log($"FB: purchase {logPurchase} {currency}");
        }
    }
}
