/*
 * Keeps a courage counter, capped at five and saved in player prefs, that regains one point per
 * timer period and is spent when a level starts in an episode above index zero. Start first
 * rebuilds the count and the saved UTC start time through CheckCourageTimer, which credits every
 * period that passed while the game was closed. Update then counts the remaining seconds down and
 * chains a new period while the count is below the cap. Handlers registered in OnEnable add, spend
 * or buy courage, load the episode scene or open dialogs, and each change is saved and pushed to
 * the resource bar. A saved start time equal to DateTime(0) means no timer is running.
 */
#region Namespaces

using System;
using System.Globalization;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using DG.Tweening;

#endregion

namespace MelteVan
{
    public class GameManager_Courage : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Cap for regeneration and refills; AddExtraCourage is the one path here that pushes the
        /// count above it.
        /// </summary>
        private const int maxCourageCount = 5;

        /// <summary>
        /// Каждые 30 минут +1 мужество
        /// </summary>
        private const int courageTimerMinutes = 30;
        private const int courageTimerSeconds = 0;

        /// <summary>
        /// Fill amount for the courage bar, indexed by the count from 0 to 5; GetFillValue returns
        /// 1 for any count past the end.
        /// </summary>
        private readonly float[] progressFillScale = {0, 0.15f, 0.25f, 0.3f, 0.4f, 1};

        #endregion

        #region Fields

        private ResourceBarRefs resourceBarRefs;
        /// <summary>
        /// Start of the running period as read back from prefs; both CheckCourageTimer and
        /// GetTimeToFullCourageRestore overwrite it.
        /// </summary>
        private DateTime courageStartTime;

        /// <summary>
        /// Seconds until the next point; zero or less means the timer is stopped, which both Update
        /// and StartCourageTimer test.
        /// </summary>
        private float secondsLeft;

        /// <summary>
        /// Minutes and seconds that GetInitialTime turns into secondsLeft; StartCourageTimer sets
        /// them to a full period and CheckCourageTimer sets them to the span still left.
        /// </summary>
        private int courageMinutes;
        private int courageSeconds;

        private InfoPanelRefs infoPanel;

        /// <summary>
        /// Fixed id given to every courage notification that SendLocalNotification sends.
        /// </summary>
        private const int notificationID = 101;

        #endregion

        #region Properties

        /// <summary>
        /// Current courage; each handler that changes it also writes it to GamePrefs.CourageCount.
        /// </summary>
        public int courageCount { get; private set; }

        #endregion

        #region MonoBehaviour Methods

        private void OnEnable()
        {
            // References are fetched here, before Start, so the first UpdateCourageUI call finds
            // the resource bar.
            SetInitialReferences();

            MasterSingleton<GameManager_Master>.Instance.EventAddExtraCourage += AddExtraCourage;
            MasterSingleton<GameManager_Master>.Instance.EventIncreaseCourage += IncreaseCourage;
            MasterSingleton<GameManager_Master>.Instance.EventDecreaseCourage += DecreaseCourage;
            MasterSingleton<GameManager_Master>.Instance.EventBuyCouragePotion += BuyCouragePotion;
            MasterSingleton<GameManager_Master>.Instance.EventShowEpisodes += ShowEpisodes;
            // Episode selection goes straight to the static GameState.SetCurrentEpisode; PlayGame
            // later reads GameState.currentEpisodeIndex to pick the scene.
            MasterSingleton<GameManager_Master>.Instance.EventSelectEpisode += GameState.SetCurrentEpisode;
            MasterSingleton<GameManager_Master>.Instance.EventPlayGame += PlayGame;

            // The level manager may be absent, so the level-start hook is optional.
            if (MasterSingleton<LevelManager_Master>.Instance != null)
            {
                MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted += LevelStarted;
            }
        }

        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance != null)
            {
                MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted -= LevelStarted;
            }

            // When the game manager is already gone there is nothing left to unsubscribe from.
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;

            MasterSingleton<GameManager_Master>.Instance.EventAddExtraCourage -= AddExtraCourage;
            MasterSingleton<GameManager_Master>.Instance.EventIncreaseCourage -= IncreaseCourage;
            MasterSingleton<GameManager_Master>.Instance.EventDecreaseCourage -= DecreaseCourage;
            MasterSingleton<GameManager_Master>.Instance.EventBuyCouragePotion -= BuyCouragePotion;
            MasterSingleton<GameManager_Master>.Instance.EventShowEpisodes -= ShowEpisodes;
            MasterSingleton<GameManager_Master>.Instance.EventSelectEpisode -= GameState.SetCurrentEpisode;
            MasterSingleton<GameManager_Master>.Instance.EventPlayGame -= PlayGame;
        }

        private void SetInitialReferences()
        {
            infoPanel = SceneReferences.GetReference<InfoPanelRefs>();
            resourceBarRefs = SceneReferences.GetReference<ResourceBarRefs>();
        }

        private void Start()
        {
            // Loads the saved count and credits elapsed periods; it sets the minutes and seconds
            // that GetInitialTime turns into secondsLeft only when a period is still running.
            CheckCourageTimer();
            secondsLeft = GetInitialTime();
            UpdateCourageUI(false);

            // With no courage left, the buy dialog opens right away.
            if (courageCount == 0)
                MasterSingleton<GameManager_Master>.Instance.CallEventBuyCouragePotion();

            // In this mode the count is filled and the timer cleared; LevelStarted also skips
            // spending.
            if (Settings.gameSettings.playWithoutCourage)
            {
                IncreaseCourage(5);
                FinishCourageTimer();
            }
        }

        private void LevelStarted()
        {
            if (Settings.gameSettings.playWithoutCourage)
                return;

            // Courage is spent here on level start, not in PlayGame, and episode index 0 costs
            // nothing.
            if (courageCount > 0 && GameState.currentEpisodeIndex > 0)
                MasterSingleton<GameManager_Master>.Instance.CallEventDecreaseCourage(1);
        }

        #endregion

        #region Methods

        private void UpdateCourageUI(bool playParticle)
        {
            if (resourceBarRefs != null)
            {
                resourceBarRefs.courageText.text = courageCount.ToString();
                // The number changes at once, while the bar tweens to the new fill over one second
                // after a half-second delay.
                resourceBarRefs.courageProgressImage.DOFillAmount(GetFillValue(), 1f).SetDelay(0.5f);

                if (playParticle)
                {
                    resourceBarRefs.courageGlow.Play();
                }
  
            }
        }

        /// <summary>
        /// Maps the count to the bar fill: for example, 2 gives 0.25 and an extra-boosted 8 gives
        /// 1.
        /// </summary>
        private float GetFillValue()
        {
            if (courageCount < progressFillScale.Length)
                return progressFillScale[courageCount];
            
            return 1;
        }

        private void UpdateTimerText(string text)
        {
            if (resourceBarRefs != null)
                resourceBarRefs.timerText.text = text;
        }


        /// <summary>
        /// Adds points up to the cap, and a count already above the cap is left untouched. For
        /// example, 3 plus 5 clamps to 5. The value is saved and the glow plays even when the clamp
        /// leaves the count unchanged.
        /// </summary>
        private void IncreaseCourage(int count)
        {
            if (courageCount > maxCourageCount)
                return;

            courageCount += count;
            if (courageCount > maxCourageCount)
                courageCount = maxCourageCount;

            PlayerPrefsHelper.Save(GamePrefs.CourageCount, courageCount);
          
            UpdateCourageUI(true);
        }

        /// <summary>
        /// Fills to the cap first and then adds the bonus on top, so 2 with a bonus of 3 becomes 8,
        /// not 5.
        /// </summary>
        private void AddExtraCourage(int count)
        {
            if (courageCount < maxCourageCount)
                courageCount = maxCourageCount;

            courageCount += count;

            PlayerPrefsHelper.Save(GamePrefs.CourageCount, courageCount);
            UpdateCourageUI(true);
        }


        /// <summary>
        /// Spends points without going below zero and starts the timer unless one is already
        /// running. It then saves and schedules the full-restore notification, which reads the
        /// count back from prefs and so has to come after the save.
        /// </summary>
        private void DecreaseCourage(int count)
        {
            courageCount -= count;

            if (courageCount < 0)
            {
                courageCount = 0;
            }

            StartCourageTimer();

            PlayerPrefsHelper.Save(GamePrefs.CourageCount, courageCount);
            UpdateCourageUI(false);
            SendLocalNotification();
        }

        /// <summary>
        /// At or above the cap this shows the courage info dialog; otherwise it opens the
        /// not-enough-courage dialog, whose left button plays a rewarded video.
        /// </summary>
        private void BuyCouragePotion()
        {
            if (courageCount >= maxCourageCount)
            {
                ShowCourageInfo();
                return;
            } 
            
            Debug.Log("CallEventShowConfirmationDialog for courage");
            var dialogSettings = new DialogSettings
            {
                titleText = ScriptLocalization.Unsorted.NotEnoughCourageTitle,
                dialogText = ScriptLocalization.Unsorted.NotEnoughCourageDesc,
                leftButtonCallBack = ShowAds,
                leftButtonColor = Colors.green,
                leftButtonText = ScriptLocalization.Buttons.ButtonViewAds,
                button2Color = Colors.orange,
                rightButtonText = ScriptLocalization.Buttons.No
            };

            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(dialogSettings);
        }

        private void ShowEpisodes()
        {
            var episodesPanel = SceneReferences.GetReference<EpisodesWindowRefs>().episodesPanel;
            StaticFunctions.AddNavigationHistory(episodesPanel);
            DoozyUI.UIManager.ShowUiElement(episodesPanel.elementName, episodesPanel.elementCategory);
        }

        private void PlayGame()
        {
            // Loads the scene named Episode plus the selected index, for example Episode3; courage
            // is only checked here, not spent.
            if (courageCount > 0)
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadScene(StaticFunctions.GetSceneIndexByName("Episode" + GameState.currentEpisodeIndex));
            else
                BuyCouragePotion();
        }

        private void ShowCourageInfo()
        {
            var dialogSettings = new DialogSettings
            {
                titleText = ScriptLocalization.Unsorted.CourageInfoTitle,
                dialogText = ScriptLocalization.Unsorted.CourageInfoDescription,
                button2Color = Colors.green,
                rightButtonText = ScriptLocalization.Buttons.Understand,
            };

            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(dialogSettings);
        }

        private void ShowAds()
        {
            Debug.Log("Try Show ads for courage");
            // The reward amount passed back is ignored: a watched video fills courage to the cap
            // and clears any running timer.
            Singleton<IntegrationManager_Master>.Instance.CallEventShowRewardedVideo(rewardAmount =>
            {
                IncreaseCourage(maxCourageCount);
                // FinishCourageTimer also adds one point, which the cap absorbs after the refill.
                FinishCourageTimer();
            });
        }


        private void SendLocalNotification()
        {
            // Milliseconds until the count would reach the cap; zero means the count is already
            // full or no timer is running, and then no notification is sent.
            long time2FullCourage = GetTimeToFullCourageRestore();

            if (time2FullCourage < 1)
                return;

            var notification = new Notification
            {
                id = notificationID,
                delay = time2FullCourage,
                title = ScriptLocalization.Notifications.CourageTitle,
                text = ScriptLocalization.Notifications.CourageText,
                lights = true,
                color = Colors.orange,
                vibrate = false
            };

            MasterSingleton<GameManager_Master>.Instance.CallEventSendLocalNotification(notification);
        }

        private void StartCourageTimer()
        {
            // A running period is left alone, so spending more courage mid-period does not push
            // the next point back.
            if (secondsLeft > 0)
            {
                return;
            }

            // Stored in UTC and written with invariant formatting so CheckCourageTimer can parse
            // it back whatever the device culture.
            SaveCourageStartTime(DateTime.UtcNow);

            courageMinutes = courageTimerMinutes;
            courageSeconds = courageTimerSeconds;
            secondsLeft = GetInitialTime();
        }

        private void SaveCourageStartTime(DateTime startTime)
        {
            // Invariant formatting keeps whole seconds only; DateTime(0) is also written this way
            // to mark that no timer runs.
            var timeString = startTime.ToString(CultureInfo.InvariantCulture);

            PlayerPrefsHelper.Save(GamePrefs.CourageTimer, timeString);
        }

        private void FinishCourageTimer()
        {
            // Stops the countdown, clears the label, marks the saved timer as empty and credits
            // one point; the caller decides whether a new period starts.
            secondsLeft = 0;
            UpdateTimerText("");
            SaveCourageStartTime(new DateTime(0));
            IncreaseCourage(1);
        }

        private void Update()
        {
            // While the timer is stopped there is nothing to do each frame.
            if (secondsLeft <= 0)
                return;

            secondsLeft -= Time.deltaTime;

            // Splits the remainder for display: 605.4 seconds shows as 10:05.
            courageMinutes = GetLeftMinutes();
            courageSeconds = GetLeftSeconds();

            if (secondsLeft > 0)
            {
                UpdateTimerText(courageMinutes + ":" + courageSeconds.ToString("00"));
            }
            else
            {
                FinishCourageTimer();

                // Starts the next period at once while below the cap; StartCourageTimer sees
                // secondsLeft at zero and saves the current time.
                if (courageCount < maxCourageCount)
                {
                    StartCourageTimer();
                }
            }
        }

        private void CheckCourageTimer()
        {
            // maxCourageCount is passed as the fallback value for the stored count.
            courageCount = PlayerPrefsHelper.GetInt(GamePrefs.CourageCount, maxCourageCount);

            // At the cap the saved timer is cleared, so the loop below returns on its first pass.
            if (courageCount >= maxCourageCount)
            {
                FinishCourageTimer();
            }

            TimeSpan timeLeft;
            
            // Each pass reads the saved start time and then stops if no timer is set, or breaks if
            // the period is still running, or credits the elapsed periods and saves a new start
            // before trying again. Example: a start of 10:00 and now 11:10 gives 2400 seconds
            // over, so periodsPassed = 1 + 2400 / 1800 = 2. The new start is 11:00, and the next
            // pass finds 20 minutes left.
            while (true)
            {
                // An unreadable value counts as no timer.
                if (!DateTime.TryParse(PlayerPrefsHelper.GetString(GamePrefs.CourageTimer), CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out courageStartTime))
                {
                    courageStartTime = new DateTime(0);
                }
           
                if (courageStartTime == new DateTime(0))
                {
                    UpdateTimerText("");
                    return;
                }
                
                DateTime now = DateTime.UtcNow;
                DateTime maxTime = courageStartTime.AddMinutes(courageTimerMinutes).AddSeconds(courageTimerSeconds);
                timeLeft = maxTime - now;

                secondsLeft = (float) timeLeft.TotalSeconds;

                if (timeLeft.TotalSeconds >= 0)
                    break;

                double secondsOver = -timeLeft.TotalSeconds;
                // One point for the period that just ended, plus one for each whole extra period
                // after it.
                int periodsPassed = 1 + (int) (secondsOver / (courageTimerMinutes * 60));
                
                IncreaseCourage(periodsPassed);
                maxTime = courageStartTime.AddMinutes(periodsPassed * courageTimerMinutes);
                DateTime newTime = maxTime;

                // Once full, the timer is cleared instead of moved forward, and the next pass
                // returns.
                if (courageCount == maxCourageCount)
                {
                    newTime = new DateTime(0);
                    secondsLeft = 0;
                }

                SaveCourageStartTime(newTime);
            }
            
            courageMinutes = timeLeft.Minutes;
            courageSeconds = timeLeft.Seconds;
        }

        /// <summary>
        /// Also refreshes courageCount and courageStartTime from prefs as a side effect. Full
        /// restore comes at the start time plus one period per missing point. For example, count 3
        /// with a start of 10:00 is full at 11:00, so at 10:10 this returns 3,000,000 ms. A
        /// negative span becomes zero.
        /// </summary>
        private long GetTimeToFullCourageRestore()
        {
            courageCount = PlayerPrefsHelper.GetInt(GamePrefs.CourageCount, maxCourageCount);

            if (!DateTime.TryParse(PlayerPrefsHelper.GetString(GamePrefs.CourageTimer), CultureInfo.InvariantCulture,
                DateTimeStyles.None, out courageStartTime)) courageStartTime = new DateTime(0);

            if (courageStartTime == new DateTime(0))
                return 0;

            int delta = maxCourageCount - courageCount;
            DateTime now = DateTime.UtcNow;
            DateTime maxTime = courageStartTime.AddMinutes(delta * courageTimerMinutes)
                .AddSeconds(courageTimerSeconds);
            TimeSpan timeLeft = maxTime - now;

            return Math.Max(0, (long) timeLeft.TotalMilliseconds);
        }

        private float GetInitialTime()
        {
            // Period length in seconds: 30 minutes and 0 seconds give 1800.
            return courageMinutes * 60 + courageSeconds;
        }

        private int GetLeftMinutes()
        {
            return Mathf.FloorToInt(secondsLeft / 60);
        }

        private int GetLeftSeconds()
        {
            return Mathf.FloorToInt(secondsLeft % 60);
        }

        #endregion
    }
}
