using System;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using com.adjust.sdk;
using Facebook.Unity;
using Tapdaq;
using UnityEngine;

using TapjoyUnity;

namespace MelteVan
{
    public class IntegrationManager_TapDaq : MonoBehaviour
    {
        private bool rewardedVideoLocked;
        private const string rewardedVideoTag =  "rewarded-video";
        private const string interstitialVideoTag =  "video-interstitial";
        private const string tapjoyPlacementTag =  "offerwall";
        private Action<int> rewardedVideoSuccessCallBack;
        private const string rewardedVideoTimerName = "RewardedVideo";
        private const string tapjoyAppIDiOS = "YOUR_TAPJOY_IOS_SDK_KEY";
        private const string tapjoyAppIDAndroid = "YOUR_TAPJOY_ANDROID_SDK_KEY";
        private const int adsMinInterval = 10;
        private DateTime lastVideoTime;
        private TJPlacement placement;
        private int spendAmount;
        private bool connected;

        public bool RewardedVideoReady
        {
            get { return !rewardedVideoLocked && AdManager.IsRewardedVideoReady(rewardedVideoTag); }
        }

        private void Awake()
        {
            GetCanShowRewardedVideoFromPlayerPrefs();
        }

        private void OnEnable()
        {
            Tapjoy.OnConnectSuccess += HandleTapjoyConnectSuccess;
            Tapjoy.OnConnectFailure += HandleTapjoyConnectFailure;
            TJPlacement.OnContentDismiss += OnContentDismiss;
            TJPlacement.OnContentShow += OnContentShow;
            Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
            Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
            Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
            Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;

            TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
            TDCallbacks.TapdaqConfigFailedToLoad += OnTapdaqConfigFailToLoad;
            TDCallbacks.AdAvailable += OnAdAvailable;
            TDCallbacks.RewardVideoValidated += OnRewardVideoValidated;
            TDCallbacks.AdClicked += OnAdClicked;
            TDCallbacks.AdDidDisplay += OnAdDidDisplay;
            TDCallbacks.CustomEvent += OnCustomEvent;
            TDCallbacks.AdClosed += OnAdClosed;

            Singleton<IntegrationManager_Master>.Instance.EventShowRewardedVideo += ShowRewardedVideo;
            Singleton<IntegrationManager_Master>.Instance.EventShowInterstitialVideo += OnShowInterstitialVideo;
            Singleton<IntegrationManager_Master>.Instance.EventShowOfferwall += ShowOfferwall;

            TimerManager.Instance.OnTimerCompleted += RewardedAdsTimerCompleted;
        }

        private  void OnDisable()
        {
            Tapjoy.OnConnectSuccess -= HandleTapjoyConnectSuccess;
            Tapjoy.OnConnectFailure -= HandleTapjoyConnectFailure;
            TJPlacement.OnContentDismiss -= OnContentDismiss;
            TJPlacement.OnContentShow -= OnContentShow;

            Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
            Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
            Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
            Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;

            
            TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
            TDCallbacks.TapdaqConfigFailedToLoad -= OnTapdaqConfigFailToLoad;
            TDCallbacks.AdAvailable -= OnAdAvailable;
            TDCallbacks.RewardVideoValidated -= OnRewardVideoValidated;
            TDCallbacks.AdClicked -= OnAdClicked;
            TDCallbacks.AdDidDisplay -= OnAdDidDisplay;
            TDCallbacks.CustomEvent -= OnCustomEvent;
            TDCallbacks.AdClosed -= OnAdClosed;

            if (Singleton<IntegrationManager_Master>.Instance != null)
            {
                Singleton<IntegrationManager_Master>.Instance.EventShowRewardedVideo -= ShowRewardedVideo;
                Singleton<IntegrationManager_Master>.Instance.EventShowInterstitialVideo -= OnShowInterstitialVideo;
                Singleton<IntegrationManager_Master>.Instance.EventShowOfferwall -= ShowOfferwall;
            }

            if (TimerManager.Instance != null)
            {
                TimerManager.Instance.OnTimerCompleted -= RewardedAdsTimerCompleted;
            }
        }

        private void Start()
        {
            InitTapjoy();
        }

        private void InitTapDaq()
        { 
            AdManager.InitWithConsent(TDStatus.TRUE, TDStatus.TRUE, TDStatus.UNKNOWN);
            
            Debug.Log("InitTapDaq");
        }

        private void CreateOfferwallPlacement()
        {
            placement = TJPlacement.CreatePlacement(tapjoyPlacementTag);
            placement.RequestContent();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            AdManager.OnApplicationPause(pauseStatus);
        }

        private void OnAdAvailable(TDAdEvent adEvent)
        {
            Debug.Log($"OnAdAvailable adEvent.adType = {adEvent.adType}, adEvent.tag = {adEvent.tag}");
            if (adEvent.adType == "REWARD_AD" && adEvent.tag == rewardedVideoTag)
            {
                SendAnalyticsEvent("ad_requested", adEvent);
            }
        }

        private void OnTapdaqConfigLoaded()
        {
            connected = true;
            Debug.Log("Tapdaq config successfully loaded");
            AdManager.LoadRewardedVideo(rewardedVideoTag);
            AdManager.LoadVideo(interstitialVideoTag);
        }
        private void OnTapdaqConfigFailToLoad(TDAdError error)
        {
            connected = false;
            Debug.LogError("Tapdaq config failed to load");
        }
        private void InitTapjoy()
        {
#if UNITY_IOS
            Debug.Log("Tapjoy.Connect(tapjoyAppIDiOS)");
            Tapjoy.Connect(tapjoyAppIDiOS);
#else
            Debug.Log("Tapjoy.Connect(tapjoyAppIDAndroid)");
            Tapjoy.Connect(tapjoyAppIDAndroid);
#endif
            Tapjoy.SetDebugEnabled(false);
        }

        public void CheckBalance()
        {
            Tapjoy.GetCurrencyBalance();
        }

        private void HandleTapjoyConnectSuccess()
        {
            Debug.Log("TapjoyConnectSuccess");
            CreateOfferwallPlacement();
            InitTapDaq();
        }

        private void HandleTapjoyConnectFailure()
        {
            connected = false;
            Debug.LogWarning("TapjoyConnectFailure");
        }

        private void OnContentShow(TJPlacement tjPlacement)
        {
            SendAnalyticsEvent("offerwall_open");
            Debug.LogWarning("OnContentShow");
        }

        private void OnContentDismiss(TJPlacement tjPlacement)
        {
            SendAnalyticsEvent("offerwall_close");
            placement.RequestContent();
            CheckBalance();
            Debug.LogWarning("OnContentDismiss");
        }
        
        public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
        {
            Debug.Log("Tapjoy: HandleGetCurrencyBalanceResponse() currencyName: " + currencyName + ", balance: " +
                      balance);
            if (balance <= 0)
            {
                return;
            }
            spendAmount = balance;
            Tapjoy.SpendCurrency(balance);
        }
        public void HandleGetCurrencyBalanceResponseFailure(string error)
        {
            Debug.Log("Tapjoy: HandleGetCurrencyBalanceResponseFailure() error: " + error);
        }
        
        private void HandleSpendCurrencyResponseFailure(string error)
        {
            Debug.Log("Tapjoy: HandleSpendCurrencyResponseFailure() error: " + error);
        }

        private void HandleSpendCurrencyResponse(string currencyName, int balance)
        {
            if (currencyName == "Gems")
            {
                Debug.Log("Tapjoy: HandleSpendCurrencyResponse() currencyName: " + currencyName + ", spendAmount: " + spendAmount + ", balance =" + balance);
                MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseCrystals(spendAmount);
            }
        }

        private void OnAdDidDisplay(TDAdEvent adEvent)
        {
            SendAnalyticsEvent("ad_on_screen", adEvent);
        }
        
        private void OnCustomEvent(Dictionary<string, object> customEvents)
        {
            Debug.Log("OnCustomEvent");
            foreach (var customEvent in customEvents)
            {
                Debug.Log($"customEvent.key = {customEvent.Key}, customEvent.value = {customEvent.Value}");
            }
        }

        private void OnAdClicked(TDAdEvent adEvent)
        {
            SendAnalyticsEvent("ad_click", adEvent);
        }

        private void OnAdClosed(TDAdEvent e)
        {
            Debug.Log($"OnAdClosed e.IsVideoEvent () = {e.IsVideoEvent()} e.tag = {e.tag}");
            if (e.IsVideoEvent())
            {
                AdManager.LoadVideo(e.tag);
            }

            if (e.IsRewardedVideoEvent())
            {
                AdManager.LoadRewardedVideo(e.tag);
            }

            Singleton<IntegrationManager_Master>.Instance.CallEventAdsClosed();
        }

        private void SendAnalyticsEvent(string eventName, TDAdEvent adEvent = null)
        {
            if (MasterSingleton<Analytics_Master>.Instance == null)
            {
                return;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (adEvent != null)
            {
                parameters.Add("ad_type", adEvent.adType == "REWARD_AD" ? "Rewarded Video" : "Interstitial");
                parameters.Add("ad_placement", adEvent.tag);
            }

            MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent(eventName, parameters);
        }

        private void ShowRewardedVideo(Action<int> successCallback)
        {
            if (!connected)
            {
                InitTapjoy();
                return;
            }
            
            rewardedVideoSuccessCallBack = null;
            Debug.Log($"ShowRewardedVideo  IsRewardedVideoReady = {AdManager.IsRewardedVideoReady(rewardedVideoTag)}");
    
            if (AdManager.IsRewardedVideoReady(rewardedVideoTag))
            {
                LockAds();
                rewardedVideoSuccessCallBack = successCallback;
                AdManager.ShowRewardVideo(rewardedVideoTag);
            }
        }

        private void OnShowInterstitialVideo()
        {
            if (!connected)
            {
                InitTapjoy();
                return;
            }
            
            TimeSpan lastInterval =  DateTime.Now - lastVideoTime;
            Debug.Log($"GameState.saveData.adsRemoved = {GameState.saveData.adsRemoved}," +
                      $"AdManager.IsVideoReady = {AdManager.IsVideoReady(interstitialVideoTag)}," +
                      $"Last Interstitial Video Interval in minutes = {lastInterval.TotalMinutes}");
            if (GameState.saveData.adsRemoved)
            {
                return;
            }
            if (lastInterval.TotalMinutes < adsMinInterval)
            {
                return;
            }
            
            lastVideoTime = DateTime.Now;
            if (AdManager.IsVideoReady(interstitialVideoTag))
            {
                AdManager.ShowVideo(interstitialVideoTag);
            }
            else
            {
                AdManager.LoadVideo(interstitialVideoTag);
            }
        }

        private void ShowOfferwall()
        {
            if (!connected)
            {
                InitTapjoy();
                return;
            }
            if (placement == null || !placement.IsContentReady())
            {
                Debug.LogWarning("Tapjoy content is not ready.");
                return;
            }
            
            placement.ShowContent();
        }

        private void OnRewardVideoValidated(TDVideoReward videoReward)
        {
            Debug.Log("I got " + videoReward.RewardAmount + " of " + videoReward.RewardName +
                      "   tag=" + videoReward.Tag + " IsRewardValid " + videoReward.RewardValid.ToString() +
                      " CustomJson: " + videoReward.RewardJson);
            if (videoReward.RewardValid)
            {
                rewardedVideoSuccessCallBack?.Invoke(videoReward.RewardAmount);
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ad_type", "Rewarded Video"},
                    {"ad_placement", rewardedVideoTag}
                };
                MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent("ad_reward_granted", parameters);
                Debug.Log("videoReward.EventId = " + videoReward.EventId);
            }
            else
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ad_type", "Rewarded Video"},
                    {"ad_placement", rewardedVideoTag}
                };
                MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent("ad_cancel", parameters);
            }
        }

        private void GetCanShowRewardedVideoFromPlayerPrefs()
        {
            rewardedVideoLocked =
                PlayerPrefsHelper.GetBool(MelteVan.GamePrefs.RewardedVideoLocked, false);
        }

        private void LockAds()
        {
            TimerManager.StartTimer(rewardedVideoTimerName, Settings.gameSettings.rewardedAdReloadTimeInMinutes * 60);
            rewardedVideoLocked = true;
            PlayerPrefsHelper.Save(GamePrefs.RewardedVideoLocked, true);
        }
        
        private void UnlockAds()
        {
            rewardedVideoLocked = false;
            PlayerPrefsHelper.Save(GamePrefs.RewardedVideoLocked, false);
        }

        private void RewardedAdsTimerCompleted(string timerName, int dummy)
        {
            if (timerName != rewardedVideoTimerName)
            {
                return;
            }
            TimerManager.StopTimer(rewardedVideoTimerName);
            UnlockAds();
        }
    }
}
