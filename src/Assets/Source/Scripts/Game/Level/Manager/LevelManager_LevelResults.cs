/*
 * Presents the end-of-run results in the play window. When the level master raises
 * show-level-results, it reads the current miles and the stored best, raises the save-highscore
 * event, and sets up the window's buttons. It then counts the miles text up from zero with a
 * looping sound and finally shows either a new-highscore label or the previous best. A pause
 * toggle redraws the final values without animation. On the first tutorial level it also swaps the
 * menu button's action so that the player goes on to the tutorial menu flow.
 */
using DG.Tweening;
using DoozyUI;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    public class LevelManager_LevelResults : MonoBehaviour
    {
        // ----------------------------------------
        // UI settings
        // ----------------------------------------

        [SerializeField]
        protected AudioClip newHighMilesSound;

        /// <summary>
        /// Clip looped by PlayCounterSound while the miles number counts up. It is stopped in
        /// CounterCompleted.
        /// </summary>
        [SerializeField]
        protected AudioClip counterSound;

        /// <summary>
        /// highscoreTextColor is used when the run beats the stored best, and
        /// lastHighscoreTextColor when it does not.
        /// </summary>
        public Color highscoreTextColor;
        public Color lastHighscoreTextColor;

        /// <summary>
        /// Length in seconds of both the count-up tween and the punch on the level miles text.
        /// </summary>
        public float scoreCounterDuration;
        /// <summary>
        /// Read into textPunchVector in OnEnable, so a change made after enabling has no effect
        /// until the next enable.
        /// </summary>
        public float textPunchSize;


        // Attributes
        private AudioSource counterAudioSource;

        private PlayWindowRefs playWindowRefs;

        /// <summary>
        /// Best miles stored for this level, read before the save event fires so that it holds the
        /// value from before this run.
        /// </summary>
        private int prevHighMiles;

        private Vector3 textPunchVector;

        private int miles;
        /// <summary>
        /// Set in ShowTutorialOnFirstLevel and used later by the menu button listener, so it is
        /// only valid after that method has run.
        /// </summary>
        private Tutorial_Master scrollTutorial;

        /// <summary>
        /// Passed as the second format argument of the localized share text.
        /// </summary>
        const string gameUrl = "https://play.google.com/store/apps/details?id=com.example.meltevan";

        // ----------------------------------------
        // MonoBehaviour functions
        // ----------------------------------------

        private void OnEnable()
        {
            SetInitialReferences();
            CheckAsserts();
            MasterSingleton<LevelManager_Master>.Instance.EventShowLevelResults += ShowLevelResults;
            // The refresh runs on every pause toggle, including the one LevelLoaded fires right
            // after a scene loads.
            MasterSingleton<GameManager_Master>.Instance.EventTogglePause += RefreshLevelResults;
        }
        private void OnDisable()
        {
            // The two masters are checked separately, since either one may already be destroyed at
            // teardown.
            if (MasterSingleton<GameManager_Master>.Instance != null)
            {
                MasterSingleton<GameManager_Master>.Instance.EventTogglePause -= RefreshLevelResults;
            }

            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventShowLevelResults -= ShowLevelResults;
        }

        void Start()
        {
            // Here for the listener add properly
            AddBreakTutorialDialogToButton();
            AddListeners();
        }

        //*****************************************
        // Private functions
        //*****************************************

        // ----------------------------------------
        // Initial setups
        // ----------------------------------------

        private void AddListeners()
        {
            // AddListeners runs in Start, after OnEnable has set playWindowRefs.
            playWindowRefs.shareButton.OnClick.AddListener(ShareText);
        }
        private void SetInitialReferences()
        {
            textPunchVector = new Vector3(textPunchSize, textPunchSize, textPunchSize);
            playWindowRefs = SceneReferences.GetReference<PlayWindowRefs>();
        }
        private void CheckAsserts()
        {
        }

        // ----------------------------------------
        // Funcions for user interaction
        // ----------------------------------------

        private void ShareText()
        {
            // The localized template gets miles as argument 0 and the store address as argument 1.
            var str = string.Format(I2.Loc.ScriptLocalization.Dialogs.ShareText, miles, gameUrl);
            MasterSingleton<GameManager_Master>.Instance.CallEventShareText(I2.Loc.ScriptLocalization.Dialogs.ShareTitle, str, true);
        }
        // ----------------------------------------
        // Level results functions
        // ----------------------------------------

        private void RefreshLevelResults()
        {
            // Shows final numbers straight away, without the counter tween or sounds.
            UpdateCurrentScoreAndMilesInfo();
            playWindowRefs.resultsScroll.levelMilesText.text = miles.ToString();
            ShowHighscore(playWindowRefs.resultsScroll.highMilesText, miles, prevHighMiles);
        }

        private void UpdateCurrentScoreAndMilesInfo()
        {
            miles = MasterSingleton<LevelManager_Master>.Instance.Miles;
            // Looked up by the current episode and level index.
            prevHighMiles = GameState.GetLevelHighMiles(GameState.currentEpisodeIndex, GameState.currentLevelIndex);
        }

        private void ShowLevelResults()
        {
            // Miles and the previous best are read first. Saving before this would raise the
            // stored best to this run's miles, and a new record would then show as "Best" instead
            // of the highscore label.
            UpdateCurrentScoreAndMilesInfo();
            MasterSingleton<LevelManager_Master>.Instance.CallEventSaveLevelHighscore();

            PrepareWindow();

            StartMilesCounter();

            Debug.Log($"ShowLevelResults  GameState.currentEpisodeIndex  = {GameState.currentEpisodeIndex}, GameState.currentLevelIndex = {GameState.currentLevelIndex}");

            // Only the tutorial level shown by IsTutorialLevel continues to the tutorial.
            if (false == IsTutorialLevel()) return;

            // Invoke delays by 0.5 seconds on scaled time.
            Invoke(nameof(ShowTutorialOnFirstLevel), 0.5f);
        }

        private bool IsTutorialLevel()
        {
            // Episode 0, level index 1 counts as the tutorial level. Every other combination is a
            // normal level.
            return GameState.currentEpisodeIndex == 0 && GameState.currentLevelIndex == 1;
        }

        private void ShowTutorialOnFirstLevel()
        {
            // Finds the scene object whose tutorial name matches the MenuTutorial enum name. If
            // there is none, the menu button keeps its existing listeners.
            var scrollTutorialObj = FindObjectsOfType<Tutorial_Name>().FirstOrDefault(t => t.tutorialName == nameof(TutorialName.MenuTutorial));
            if (scrollTutorialObj == null) return;

            playWindowRefs.menuButton.buttonName = "";
            // This also removes the listener added by AddBreakTutorialDialogToButton, so on this
            // level only the tutorial flow below runs.
            playWindowRefs.menuButton.OnClick.RemoveAllListeners();
            playWindowRefs.menuButton.OnClick.AddListener(() =>
            {
                GameState.SetCurrentEpisode(1);
                // scrollTutorial is assigned after this lambda is created. It is only read on
                // click, by which time it has been set.
                scrollTutorial.CallEventHideTutorial();
                Singleton<SoundManager>.Instance.StopPlayAllSfx();
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadSceneWithoutSplash((int)SceneIndex.Menu);
            });

            scrollTutorial = scrollTutorialObj.GetComponent<Tutorial_Master>();
            scrollTutorial.CallEventShowGUITutorial();
        }

        private void AddBreakTutorialDialogToButton()
        {
            // Only in episode 0 does the menu button mark the tutorial finished, save and leave
            // for the menu.
            if (GameState.currentEpisodeIndex > 0) return;

            playWindowRefs.menuButton.buttonName = "";
            playWindowRefs.menuButton.OnClick.AddListener(() =>
            {
                GameState.SetCurrentEpisode(1);
                GameState.saveData.tutorialFinished = true;
                Singleton<SocialManager_Master>.Instance.CallEventSaveData();
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadSceneWithoutSplash((int)SceneIndex.Menu);
            });
        }

        private void StartMilesCounter()
        {
            TextMeshProUGUI highText = playWindowRefs.resultsScroll.highMilesText;
            TextMeshProUGUI levelText = playWindowRefs.resultsScroll.levelMilesText;

            // The count starts at "0" even when miles is 0.
            levelText.text = "0";

            // With zero miles there is nothing to count, so the sound and tween are skipped and
            // the result text is shown at once.
            if (miles == 0)
            {
                CounterCompleted(highText);
                return;
            }

            PlayCounterSound();
            PunchText(levelText);

            // Tweens a float from 0 to miles over scoreCounterDuration. SetUpdate(true) runs it on
            // unscaled time, so it keeps counting while the game is paused.
            DOTween.To(UpdateMilesText, 0f, miles, scoreCounterDuration)
                    .OnComplete(() => CounterCompleted(highText))
                    .SetUpdate(true);
        }

        private void UpdateMilesText(float counterValue)
        {
            // Values are floored, so for 57 miles the text reads 56 until the tween lands exactly
            // on 57.
            playWindowRefs.resultsScroll.levelMilesText.text = Mathf.FloorToInt(counterValue).ToString();
        }

        private void PunchText(TextMeshProUGUI text)
        {
            Vector3 punch = new Vector3(0.2f, 0.2f, 0.2f);
            // Punch of 0.2 on each axis with vibrato 10 and elasticity 1, also on unscaled time,
            // lasting as long as the count.
            text.transform.DOPunchScale(punch, scoreCounterDuration, 10, 1f).SetUpdate(true);

        }

        private void CounterCompleted(TextMeshProUGUI text)
        {
            Singleton<SoundManager>.Instance.StopPlay(counterAudioSource);
            ShowHighscore(text, miles, prevHighMiles);

            // The new-highscore sound plays only on a strict improvement. Equalling the best plays
            // nothing.
            if (miles > prevHighMiles)
            {
                Singleton<SoundManager>.Instance.PlaySingle(newHighMilesSound);
            }
        }

        private void ShowHighscore(TMP_Text text, int value, int highValue)
        {
            // Strictly greater wins the highscore label. For example, 120 against a best of 150
            // shows the best label followed by a line break and 150.
            if (value > highValue)
            {
                text.color = highscoreTextColor;
                text.text = I2.Loc.ScriptLocalization.Unsorted.Highscore;
                text.transform.DOPunchScale(textPunchVector, 1f, 10, 1f);
            }
            else
            {
                text.color = lastHighscoreTextColor;
                text.text = I2.Loc.ScriptLocalization.Unsorted.Best;
                // <br> is a TextMeshPro rich-text line break, which puts the number on a second
                // line under the label.
                text.text += ":<br>" + highValue;
            }
        }

        private void PlayCounterSound()
        {
            // Any loop still playing is stopped first, so repeated calls never stack counter
            // sounds.
            Singleton<SoundManager>.Instance.StopPlay(counterAudioSource);
            counterAudioSource = Singleton<SoundManager>.Instance.PlayLoop(counterSound, 0f);
            // The loop plays at a raised pitch of 1.4.
            counterAudioSource.pitch = 1.4f;
        }

        private void PrepareWindow()
        {
            // Sets up the default results layout: share and play-again are shown, while back,
            // settings and replay are hidden.
            playWindowRefs.resultsScroll.gameObject.SetActive(true);
            playWindowRefs.backButton.gameObject.SetActive(false);
            playWindowRefs.settingsButton.transform.parent.gameObject.SetActive(false);
            playWindowRefs.shareButton.transform.parent.gameObject.SetActive(true);
            playWindowRefs.playAgainButton.transform.parent.gameObject.SetActive(true);
            playWindowRefs.replayButton.transform.parent.gameObject.SetActive(false);

            // Made transparent until CounterCompleted or a refresh sets a colour through
            // ShowHighscore.
            playWindowRefs.resultsScroll.highMilesText.color = Color.clear;

            playWindowRefs.resultsScroll.levelMilesText.text = "";

            // On the tutorial level the menu button is the only one of these left visible.
            if (IsTutorialLevel())
            {
                playWindowRefs.shareButton.transform.parent.gameObject.SetActive(false);
                playWindowRefs.replayButton.transform.parent.gameObject.SetActive(false);
                playWindowRefs.playAgainButton.transform.parent.gameObject.SetActive(false);
                playWindowRefs.settingsButton.transform.parent.gameObject.SetActive(false);
                playWindowRefs.menuButton.transform.parent.gameObject.SetActive(true);
            }

            // Turning the panel off and on again re-runs OnDisable and OnEnable on it and its
            // children after the buttons have changed.
            playWindowRefs.buttonsPanel.gameObject.SetActive(false);
            playWindowRefs.buttonsPanel.gameObject.SetActive(true);
        }
    }
}
