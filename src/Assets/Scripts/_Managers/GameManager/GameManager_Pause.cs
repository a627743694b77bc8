/*
 * Pauses and resumes gameplay in response to master events. Pausing sets the time scale to 0
 * through the master, sets the static gamePaused flag and disables the pause button. Resuming runs
 * a countdown on a text element: ShowCountdown calls itself from each tween's completion, stepping
 * 3, 2, 1, then a localized "Go", then -1, which hides the text. All tweens run on unscaled time
 * so they keep moving while the time scale is 0. Outside the editor, sending the app to the
 * background pauses the game and opens the play window, and that window's out-animation raises the
 * unpause event.
 */
using DG.Tweening;
using DoozyUI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    public class GameManager_Pause : MonoBehaviour {

        private const int secondsToStart = 3;
        private const float timeToHide = 0.4f;
        /// <summary>
        /// Static, so other classes can read it; it is reset to false on each enable by
        /// SetInitialReferences.
        /// </summary>
        public static bool gamePaused = false;

        private Sequence countdownSequence;
        private UIButton pauseUIButton;
        private Tweener timeScaleTweener;
        private UIElement playWindowUIElement;
        /// <summary>
        /// Set through EventEnablePauseCountDown; when false, unpausing jumps straight to the final
        /// step of the countdown.
        /// </summary>
        private bool showCountDown = true;

        private TextMeshProUGUI countdown;

        private void OnEnable() {
            SetInitialReferences();
            MasterSingleton<GameManager_Master>.Instance.EventTogglePause += TogglePause;
            MasterSingleton<GameManager_Master>.Instance.EventUnPause += UnPauseGame;
            MasterSingleton<GameManager_Master>.Instance.EventBackButtonClicked += OnBackButtonClicked;
            MasterSingleton<GameManager_Master>.Instance.EventEnablePauseCountDown += EnablePauseCountdown;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventTogglePause -= TogglePause;
            MasterSingleton<GameManager_Master>.Instance.EventUnPause -= UnPauseGame;
            MasterSingleton<GameManager_Master>.Instance.EventBackButtonClicked -= OnBackButtonClicked;
            MasterSingleton<GameManager_Master>.Instance.EventEnablePauseCountDown -= EnablePauseCountdown;
        }

        private void Start() {
            // Start runs after OnEnable, so the countdown reference resolved in
            // SetInitialReferences is already set here.
            countdown.transform.position = Vector3.zero;
            countdown.gameObject.SetActive(false);
            PreparePauseElement();
        }

        private void PreparePauseElement() {
            // Finishing the hide animation of the play window raises the unpause event, which
            // reaches UnPauseGame and starts the countdown.
            playWindowUIElement.OnOutAnimationsFinish.AddListener(MasterSingleton<GameManager_Master>.Instance.CallEventUnPause);
        }

        private void OnApplicationPause(bool pauseStatus) {
            if (Application.isEditor) {
                return;
            }
            // Pauses only when going to the background, the game is not over and it is not already
            // paused, because toggling an already paused game would resume it.
            if (pauseStatus && !MasterSingleton<GameManager_Master>.Instance.gameOver && !gamePaused) {
                MasterSingleton<GameManager_Master>.Instance.CallEventTogglePause();
                ShowPauseMenu();
            }
        }

        private void EnablePauseCountdown(bool enable) {
            showCountDown = enable;
        }

        private void ShowPauseMenu() {
            StaticFunctions.AddNavigationHistory(playWindowUIElement);
            UIManager.ShowUiElement(playWindowUIElement.elementName, playWindowUIElement.elementCategory, true);
        }

        private void SetInitialReferences() {

            gamePaused = false;
            // The time scale that a resume restores starts at 1 for each enable.
            GameManager_TimeScale.storedTimeScale = 1;

            var levelGUIElementsRefs = SceneReferences.GetReference<LevelGUIElementsRefs>();

            countdown = levelGUIElementsRefs.countdown;

            playWindowUIElement = SceneReferences.GetReference<PlayWindowRefs>().GetComponent<UIElement>();
            pauseUIButton = levelGUIElementsRefs.pauseButton.GetComponent<UIButton>();
        }

        private void OnBackButtonClicked() {
            if (gamePaused || MasterSingleton<GameManager_Master>.Instance.gameOver) {
                return;
            }
            // When the latest navigation-history entry lists elements to hide, the back press is
            // not turned into a pause.
            if (UINavigation.GetLastItemFromNavigationHistory(false).hide.Count > 0) {
                return;
            }
            UIManager.DisableBackButton();
            // Pausing goes through a simulated click on the pause button rather than a direct
            // call.
            pauseUIButton.SendButtonClick();
        }

        private void TogglePause() {
            if (gamePaused) {
                UnPauseGame();
            } else {
                PauseGame();
            }
        }

        private void UnPauseGame() {
            if (!showCountDown || Settings.gameSettings.disablePauseEffects) {
                // -1 selects the last branch of ShowCountdown: the game resumes at once with no
                // numbers shown.
                ShowCountdown(-1);
                return;
            }
            ShowCountdown(secondsToStart);
        }

        private void PauseGame() {
            // Kill(true) completes an unfinished resume ramp, firing its callback, and the lines
            // below then force the time scale to 0 and disable the button again. Kill(false) stops
            // the countdown without its completion callback, so no further ShowCountdown step
            // runs.
            timeScaleTweener?.Kill(true);
            countdownSequence?.Kill(false);

            MasterSingleton<GameManager_Master>.Instance.CallEventSetTimeScale(0);
            countdown.gameObject.SetActive(false);
            gamePaused = true;
            pauseUIButton.enabled = false;
        }

        /// <summary>
        /// Example: ShowCountdown(3) shows "3", shrinks and fades it over 0.4 s, then calls itself
        /// with 2, then 1, then 0 ("Go"), and finally -1.
        /// </summary>
        private void ShowCountdown(int value) {
            if (!countdown.gameObject.activeInHierarchy) {
                countdown.gameObject.SetActive(true);
            }
            // The previous step tweened scale and alpha to zero, so both are restored before the
            // next value is shown.
            countdown.transform.localScale = Vector3.one;
            countdown.SetAlpha(1);
            if (value > 0) {
                countdown.text = value.ToString();
                countdownSequence = DOTween.Sequence();
                countdownSequence.Append(countdown.transform.DOScale(0, timeToHide));
                countdownSequence.Insert(0, countdown.DOFade(0, timeToHide));
                // SetUpdate(true) runs the sequence on unscaled time, because the time scale is
                // still 0 during the countdown.
                countdownSequence.SetUpdate(true).OnComplete(() => {
                    ShowCountdown(--value);
                });
            } else if (value == 0) {
                countdown.text = ScriptLocalization.Unsorted.Go;
                countdownSequence = DOTween.Sequence();
                countdownSequence.Append(countdown.transform.DOScale(1.1f, timeToHide));
                countdownSequence.Insert(0.2f, countdown.DOFade(0, timeToHide));
                countdownSequence.SetUpdate(true).OnComplete(() => {
                    ShowCountdown(--value);
                });
                // At "Go" the pause flag clears. The time scale then ramps from 0 to the stored
                // value over 0.8 s after a 0.4 s delay, and the pause button is re-enabled only
                // when that ramp completes.
                gamePaused = false;
                timeScaleTweener = DOTween.To(x => Time.timeScale = x, 0, GameManager_TimeScale.storedTimeScale, 0.8f).Play().SetUpdate(true).SetDelay(timeToHide).OnComplete(() => pauseUIButton.enabled = true);
            } else {
                // Immediate-resume branch: it restores the button and the stored time scale
                // directly and hides the text, both as the last countdown step and when the
                // countdown is disabled.
                gamePaused = false;
                pauseUIButton.enabled = true;
                Time.timeScale = GameManager_TimeScale.storedTimeScale;
                countdown.gameObject.SetActive(false);
            }
        }
    }
}
