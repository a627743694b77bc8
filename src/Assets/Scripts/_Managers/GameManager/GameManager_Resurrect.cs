/*
 * Handles a resurrection offer when the try-resurrect event fires. It pauses the game, then tries
 * the active scroll's resurrection value; failing that, it shows a window with a crystal-priced
 * button, an optional rewarded-video button and a countdown. Each paid route can be used once per
 * instance, tracked by resurrected and resurrectedForAds; when only the crystal route has been
 * used and no video is available, the player dies at once. Closing the window hooks GameOver to
 * its hide animation, while resurrecting hooks a full-health resurrection instead.
 */
using System.Collections;
using DoozyUI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    public class GameManager_Resurrect : MonoBehaviour {

        /// <summary>
        /// Crystal cost shown in the button text and deducted on a crystal resurrection.
        /// </summary>
        private const int resurrectionPrice = 1;
        /// <summary>
        /// The countdown shows 3, 2, 1, 0 for one real-time second each, then waits one more second
        /// before CountdownFinished.
        /// </summary>
        private const int startCountdownFrom = 3;

        private UIElement resurrectWindowUIElement;
        private ResurrectionWindowRefs resurrectWindowRefs;
        private InfoPanelRefs infoPanel;

        private Coroutine countdownCoroutine;
        /// <summary>
        /// Set when a resurrection flow starts and cleared only by ResurrectPlayerWithHealth; try
        /// events in between are ignored.
        /// </summary>
        private bool resurrectInProgress;
        private bool resurrected;
        private bool resurrectedForAds;
        private bool muteMusic;
        private bool muteSound;

        private void OnEnable() {
            SetInitialReferences();

            MasterSingleton<GameManager_Master>.Instance.EventTryResurrectPlayer += TryResurrectPlayer;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance != null) {
                MasterSingleton<GameManager_Master>.Instance.EventTryResurrectPlayer -= TryResurrectPlayer;
            }
        }

        private void SetInitialReferences() {
            resurrectWindowRefs = SceneReferences.GetReference<ResurrectionWindowRefs>();
            resurrectWindowUIElement = resurrectWindowRefs.GetComponent<UIElement>();
            infoPanel = SceneReferences.GetReference<InfoPanelRefs>();
        }

        private void TryResurrectPlayer() {
            if (resurrectInProgress) {
                return;
            }

            // In the editor a video always counts as ready. Once a video resurrection has been
            // used, none is offered again.
            var isRewardVideoReady = (IntegrationManager_Master.RewardedVideoReady || Application.isEditor) && !resurrectedForAds;
            // Example: after a crystal resurrection, with no video ready or the video route used,
            // the player dies without seeing the window.
            if (resurrected && !isRewardVideoReady) {
                GameOver();
                return;
            }

            EnablePauseButton(false);
            resurrectInProgress = true;
            // The game is paused through the toggle event before either route is tried.
            MasterSingleton<GameManager_Master>.Instance.CallEventTogglePause();

            // The scroll route resurrects at once and returns, so the window and countdown never
            // appear.
            if (TryResurrectPlayerFromScroll()) {
                return;
            }

            resurrectWindowRefs.resurrectForAdsButton.gameObject.SetActive(isRewardVideoReady);
            // The crystal button is shown only if the crystal route has not been used yet.
            resurrectWindowRefs.resurrectButton.gameObject.SetActive(!resurrected);
            resurrectWindowRefs.resurrectButton.transform.parent.gameObject.SetActive(false);
            resurrectWindowRefs.resurrectButton.transform.parent.gameObject.SetActive(true);
            // Sound is disabled here with argument 1 and re-enabled with the same argument in both
            // close paths.
            Singleton<SoundManager>.Instance.DisableSound(1);

            UpdateResurrectWindow();
            UIManager.ShowUiElement(resurrectWindowUIElement.elementName, resurrectWindowUIElement.elementCategory);
            StartCountdown();
        }

        private void StartCountdown() {
            UpdateResurrectButtonText();
            countdownCoroutine = StartCoroutine(Countdown(startCountdownFrom));
        }

        private void UpdateResurrectWindow() {
            UpdateResurrectButtonText();
            resurrectWindowRefs.playerPositionSlider.value = GetPlayerPosition();
            // Listeners are cleared before being added, so repeated showings of the window do not
            // stack handlers.
            resurrectWindowRefs.resurrectButton.OnClick.RemoveAllListeners();
            resurrectWindowRefs.resurrectButton.OnClick.AddListener(ResurrectButtonOnClick);
            resurrectWindowRefs.resurrectForAdsButton.OnClick.RemoveAllListeners();
            resurrectWindowRefs.resurrectForAdsButton.OnClick.AddListener(ResurrectForAdsButtonOnClick);
            resurrectWindowRefs.backButton.OnClick.RemoveAllListeners();
            resurrectWindowRefs.backButton.OnClick.AddListener(CloseResurrectionWindow);
            // Clears any out-animation listener from an earlier showing, so a stale GameOver or
            // resurrection callback cannot fire.
            resurrectWindowUIElement.OnOutAnimationsFinish.RemoveAllListeners();
        }

        private void UpdateResurrectButtonText() {
            // Text holds the price and a TextMeshPro sprite tag; when crystals are short it
            // becomes the buy-crystals label.
            var resurrectStringText = $"{ScriptLocalization.Buttons.Resurrect} {resurrectionPrice}<sprite=2>";
            if (GameState.saveData.crystalsQuantity < resurrectionPrice) {
                resurrectStringText = ScriptLocalization.Buttons.BuyCrystals;
            }
            resurrectWindowRefs.resurrectButtonText.text = resurrectStringText;
        }

        private float GetPlayerPosition() {
            return 0f;
        }

        /// <summary>
        /// Each step starts the next one and stores it in countdownCoroutine, so StopCoroutine on
        /// that field stops the chain at its current step. Real-time waits are used because the
        /// game is paused with a time scale of 0.
        /// </summary>
        private IEnumerator Countdown(int countdownNumber) {
            resurrectWindowRefs.countdownText.text = countdownNumber.ToString();
            yield return new WaitForSecondsRealtime(1);
            if (countdownNumber < 1) {
                yield return new WaitForSecondsRealtime(1);
                CountdownFinished();
            } else {
                countdownCoroutine = StartCoroutine(Countdown(countdownNumber - 1));
            }
        }

        private void CountdownFinished() {
            // The video offer ends with the countdown. If no crystal resurrection has happened
            // yet, the window stays open with only the crystal button.
            resurrectWindowRefs.resurrectForAdsButton.gameObject.SetActive(false);
            if (resurrected) {
                CloseResurrectionWindow();
            }
        }

        private bool TryResurrectPlayerFromScroll() {
            var healthRestore = infoPanel.activeScroll.CallEventGetScrollResurrectionValue();
            var tryResurrect = healthRestore > 0;
            // A positive scroll value is passed through as the resurrection health value; zero or
            // less falls back to the window.
            if (healthRestore > 0) {
                ResurrectPlayerWithHealth(healthRestore);
            }
            return tryResurrect;
        }

        private void ResurrectButtonOnClick() {
            // The countdown stops first. When crystals are short, the shop opens and receives
            // StartCountdown, which refreshes the text and restarts the countdown from 3.
            StopCoroutine(countdownCoroutine);
            if (GameState.saveData.crystalsQuantity < resurrectionPrice) {
                MasterSingleton<Shop_Master>.Instance.CallEventShowCrystalsShop(StartCountdown);
                return;
            }

            MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent("resurrect", "resurrect_type", "crystals");

            MasterSingleton<Inventory_Master>.Instance.CallEventDeductCrystals(resurrectionPrice);
            // Save is requested right after the deduction.
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();

            resurrected = true;
            ResurrectAndCloseResurrectionWindow();
        }

        private void ResurrectForAdsButtonOnClick() {
            MasterSingleton<GameManager_Master>.Instance.CallEventShowOverlay();
            StopCoroutine(countdownCoroutine);

            // Captured by the local function: the reward callback sets it, and AdsClosed reads it
            // when the video closes.
            var rewardVideoValidated = false;
            if (Application.isEditor) {
                resurrectedForAds = true;
                ResurrectAndCloseResurrectionWindow();
            } else {
                Singleton<IntegrationManager_Master>.Instance.EventAdsClosed += AdsClosed;
                Singleton<IntegrationManager_Master>.Instance.CallEventShowRewardedVideo((rewardAmount) => {
                    Debug.Log($"Ressurect RewardAction rewardAmount = {rewardAmount}");
                    rewardVideoValidated = true;
                });
            }

            // Unsubscribes itself so it runs once per video. Without a reward, it goes to game
            // over if the crystal route was already used; otherwise it only hides the overlay and
            // leaves the window open with the countdown stopped.
            void AdsClosed() {
                Debug.Log($"Ressurect AdsClosed rewardVideoValidated = {rewardVideoValidated}");
                Singleton<IntegrationManager_Master>.Instance.EventAdsClosed -= AdsClosed;
                if (rewardVideoValidated) {
                    resurrectedForAds = true;
                    ResurrectAndCloseResurrectionWindow();
                    MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent("resurrect", "resurrect_type", "view_ads");
                } else {
                    if (resurrected) {
                        CloseResurrectionWindow();
                    } else {
                        MasterSingleton<GameManager_Master>.Instance.CallEventHideOverlay();
                    }
                }
            }
        }

        private void CloseResurrectionWindow() {
            MasterSingleton<GameManager_Master>.Instance.CallEventHideOverlay();
            Singleton<SoundManager>.Instance.EnableSound(1);
            // GameOver runs once the hide animation finishes.
            resurrectWindowUIElement.OnOutAnimationsFinish.AddListener(GameOver);
            UIManager.HideUiElement(resurrectWindowUIElement.elementName, resurrectWindowUIElement.elementCategory);
        }

        /// <summary>
        /// Raises the player's death and then requests an interstitial video.
        /// </summary>
        private void GameOver() {
            MasterSingleton<Player_Master>.Instance.CallEventDie();
            Singleton<IntegrationManager_Master>.Instance.CallEventShowInterstitialVideo();
        }

        private void ResurrectAndCloseResurrectionWindow() {
            MasterSingleton<GameManager_Master>.Instance.CallEventHideOverlay();
            Singleton<SoundManager>.Instance.EnableSound(1);
            UIManager.HideUiElement(resurrectWindowUIElement.elementName, resurrectWindowUIElement.elementCategory);
            // The full-health resurrection runs when the hide animation finishes;
            // UpdateResurrectWindow clears this listener on the next showing.
            resurrectWindowUIElement.OnOutAnimationsFinish.AddListener(() => ResurrectPlayerWithHealth(100));
        }

        /// <summary>
        /// Common end of every resurrection route: it destroys the active scroll, ends the
        /// in-progress state and shows the pause button again.
        /// </summary>
        private void ResurrectPlayerWithHealth(int initialHealthProc) {
            MasterSingleton<Player_Master>.Instance.CallEventResurrect(initialHealthProc);
            infoPanel.activeScroll.CallEventDestroyScroll();
            resurrectInProgress = false;
            EnablePauseButton(true);
        }

        private void EnablePauseButton(bool value) {
            // The pause button is shown or hidden by activating its game object, looked up from
            // scene references on each call.
            var pauseButton = SceneReferences.GetReference<LevelGUIElementsRefs>().pauseButton;
            pauseButton.gameObject.SetActive(value);
        }
    }
}
