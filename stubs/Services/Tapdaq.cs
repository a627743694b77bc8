// Stand-in for the Tapdaq ads SDK (namespace Tapdaq), a plain stand-in: no ad network is reached.
// Init loads the config; loading raises AdAvailable; a rewarded video and an interstitial are always
// ready; showing one completes it at once: AdDidDisplay, (for a rewarded video) RewardVideoValidated
// with a valid reward, then AdClosed. Every show is recorded in AdManager.Shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
    public enum TDStatus { TRUE, FALSE, UNKNOWN }

    public class TDAdError
    {
    }

    public class TDAdEvent
    {
        public string adType;
        public string tag;
        public TDAdEvent(string adType, string tag) { this.adType = adType; this.tag = tag; }
        public bool IsVideoEvent() => adType == "VIDEO";
        public bool IsRewardedVideoEvent() => adType == "REWARD_AD";
    }

    public class TDVideoReward
    {
        public string EventId;
        public string Tag;
        public string RewardName;
        public int RewardAmount;
        public bool RewardValid;
        public string RewardJson = "";
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        /// <summary>
        /// TapdaqConfigFailedToLoad, AdClicked and CustomEvent are never raised in this stub,
        /// because the config always loads at init and no ad can be tapped, while the SDK raises
        /// them on a load failure or a tap.
        /// </summary>
        public static event Action<TDAdError> TapdaqConfigFailedToLoad;
        public static event Action<TDAdEvent> AdAvailable;
        public static event Action<TDVideoReward> RewardVideoValidated;
        public static event Action<TDAdEvent> AdClicked;
        public static event Action<TDAdEvent> AdDidDisplay;
        public static event Action<Dictionary<string, object>> CustomEvent;
        public static event Action<TDAdEvent> AdClosed;

        internal static void ConfigLoaded() => TapdaqConfigLoaded?.Invoke();
        internal static void Available(TDAdEvent e) => AdAvailable?.Invoke(e);
        internal static void Displayed(TDAdEvent e) => AdDidDisplay?.Invoke(e);
        internal static void Rewarded(TDVideoReward r) => RewardVideoValidated?.Invoke(r);
        internal static void Closed(TDAdEvent e) => AdClosed?.Invoke(e);
    }

    public static class AdManager
    {
        const string RewardType = "REWARD_AD", VideoType = "VIDEO", InterstitialType = "INTERSTITIAL";

        /// <summary>Recorded shows: (ad type, tag), e.g. ("REWARD_AD", "rewarded-video").</summary>
        public static readonly List<(string adType, string tag)> Shown = new List<(string, string)>();

        public static void InitWithConsent(TDStatus userConsent, TDStatus isAgeRestrictedUser, TDStatus ccpaConsent)
        {
            Debug.Log($"Tapdaq: init (consent {userConsent}, age restricted {isAgeRestrictedUser}, ccpa {ccpaConsent})");
            TDCallbacks.ConfigLoaded();
        }

        public static void OnApplicationPause(bool isPaused) { }

        public static void LoadRewardedVideo(string tag) => TDCallbacks.Available(new TDAdEvent(RewardType, tag));
        public static void LoadVideo(string tag) => TDCallbacks.Available(new TDAdEvent(VideoType, tag));

        public static bool IsRewardedVideoReady(string tag) => true;
        public static bool IsVideoReady(string tag) => true;
        public static bool IsInterstitialReady(string tag) => true;

        public static void ShowRewardVideo(string tag) => Show(RewardType, tag);
        public static void ShowVideo(string tag) => Show(VideoType, tag);
        public static void ShowInterstitial(string tag) => Show(InterstitialType, tag);

        static void Show(string adType, string tag)
        {
            Shown.Add((adType, tag));
            Debug.Log($"Tapdaq: showing {adType} '{tag}'");
            var e = new TDAdEvent(adType, tag);
            TDCallbacks.Displayed(e);
            if (adType == RewardType)
                TDCallbacks.Rewarded(new TDVideoReward
                {
                    EventId = Guid.NewGuid().ToString("N"), Tag = tag, RewardName = "Reward", RewardAmount = 1, RewardValid = true,
                });
            TDCallbacks.Closed(e);
        }
    }
}
