// Stand-in for the Tapjoy offerwall SDK (namespace TapjoyUnity), a plain stand-in: no network.
// Connect succeeds; the player's "Gems" balance is 0 (nothing is ever earned here), so spending fails.
// Placement requests and shows are recorded; showing the offerwall opens and closes it at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        const string CurrencyName = "Gems";
        static int balance;

        public static bool IsConnected { get; private set; }

        public static event Action OnConnectSuccess;
        public static event Action OnConnectFailure;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action<string, int> OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;

        /// <summary>
        /// The sdkKey is ignored and the connection always succeeds at once, so OnConnectFailure is
        /// never raised, while the Tapjoy SDK connects asynchronously and can fail.
        /// </summary>
        public static void Connect(string sdkKey)
        {
            IsConnected = true;
            Debug.Log("Tapjoy: connected");
            OnConnectSuccess?.Invoke();
        }

        public static void SetDebugEnabled(bool enabled) { }

        public static void GetCurrencyBalance()
        {
            if (!IsConnected) OnGetCurrencyBalanceResponseFailure?.Invoke("Not connected");
            else OnGetCurrencyBalanceResponse?.Invoke(CurrencyName, balance);
        }

        public static void SpendCurrency(int amount)
        {
            if (!IsConnected) OnSpendCurrencyResponseFailure?.Invoke("Not connected");
            else if (amount <= 0 || amount > balance) OnSpendCurrencyResponseFailure?.Invoke("Balance too low");
            else
            {
                balance -= amount;
                OnSpendCurrencyResponse?.Invoke(CurrencyName, balance);
            }
        }
    }

    public class TJPlacement
    {
        /// <summary>Recorded placement calls: "request:NAME", "show:NAME".</summary>
        public static readonly List<string> Calls = new List<string>();

        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;

        public string Name { get; }
        bool contentReady;
        TJPlacement(string name) { Name = name; }

        public static TJPlacement CreatePlacement(string name) => new TJPlacement(name);

        public void RequestContent()
        {
            Calls.Add("request:" + Name);
            contentReady = Tapjoy.IsConnected;
        }

        public bool IsContentReady() => contentReady;

        public void ShowContent()
        {
            if (!contentReady) return;
            Calls.Add("show:" + Name);
            contentReady = false;
            OnContentShow?.Invoke(this);
            OnContentDismiss?.Invoke(this);
        }
    }
}
