// Stand-in for the Facebook SDK (Facebook.Unity), a plain stand-in: no Facebook service is reached.
// Init completes at once; app activations, app events and purchases are recorded in public lists.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        /// <summary>Recorded calls: app event names, purchases (amount, currency), activations.</summary>
        public static readonly List<string> AppEvents = new List<string>();
        public static readonly List<(float amount, string currency, Dictionary<string, object> parameters)> Purchases = new List<(float, string, Dictionary<string, object>)>();
        public static int Activations { get; private set; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Activations++;

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            AppEvents.Add(logEvent);
            Debug.Log("FB: app event " + logEvent);
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters = null)
        {
            Purchases.Add((logPurchase, currency, parameters));
            Debug.Log($"FB: purchase {logPurchase} {currency}");
        }
    }
}
