/*
 * At scene start, shows a Tapdaq video interstitial if ads are not removed in the save data and
 * one is already loaded. It does not wait or retry when none is ready.
 */
using UnityEngine;

namespace MelteVan
{
    public class GameManager_Ads : MonoBehaviour
    {
        private const string rewardedPlacementId = "rewardedVideo";
        private const string interstitialVideoTag = "video-interstitial";

        private void Start()
        {
            // Because of short-circuiting, Tapdaq is not queried at all once ads are removed.
            if (!GameState.saveData.adsRemoved && Tapdaq.AdManager.IsInterstitialReady(interstitialVideoTag))
            {
                Tapdaq.AdManager.ShowInterstitial(interstitialVideoTag);
            }
        }
    }
}
