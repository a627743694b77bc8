/*
 * Central event hub for the game, built as a MasterSingleton. Components subscribe to its events
 * in OnEnable and unsubscribe in OnDisable, checking that Instance is not null first, and any code
 * raises the events through the matching CallEvent methods. Each CallEvent method invokes with the
 * null-conditional operator, so raising an event with no subscribers does nothing. Handlers run
 * synchronously in subscription order on the caller's thread, and an exception in one stops the
 * rest and reaches the caller. It also holds two public game state flags and applies a frame rate
 * limit on device builds.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelteVan
{
    public class GameManager_Master : MasterSingleton<GameManager_Master>
    {
        #region Delegates
        public delegate void GameManagerArrayEventHandler(int[] items, int[] amount);
        public delegate void GameManagerBoolEventHandler(bool value);
        public delegate void GameManagerFloatEventHandler(float value);
        public delegate void GameManagerAchievementProgressEventHandler(Achievement achievement, int progress);
        /// <summary>
        /// loadDelay defaults to -1 in the CallEvent methods; GameManager_LoadScene reads -1 as no
        /// delay before the overlay fade-in.
        /// </summary>
        public delegate void GameManagerSceneEventHandler(int sceneIndex, float loadDelay);
        public delegate void GameManagerNotificationWithTitleEventHandler(string titleTerm, string notificationTerm, Color color, float lifeTime);
        public delegate void GameManagerNotificationEventHandler(string notificationTerm, Color color, float lifeTime);
        public delegate void GameManagerActionBarEventHandler(Sprite sprite, Color color, float duration, bool isRealTime);
        public delegate void GameManagerBuySlotEventHandler(UnityAction callback);
        public delegate void GameManagerShareTextEventHandler(string subject, string body, bool captureScreenshoot);
        /// <summary>
        /// The callback travels with the reward; the fortune wheel uses it to close its window
        /// after the reward is shown.
        /// </summary>
        public delegate void GameManagerRewardEventHandler(Reward reward, UnityAction callback);
        public delegate void GameManagerFloatingTextEventHandler(FloatingText floatingText);
        public delegate void GameManagerLocalNotificationEventHandler(Notification notification);
        public delegate void GameManagerDialogEventHandler(DialogSettings dialogSettings);
        public delegate void GameManagerButtonEventHandler(string buttonName);
        #endregion

        #region Properties
        /// <summary>
        /// Plain public state with no logic in this class.
        /// </summary>
        public bool gameOver;
        public bool gamePlaying;
        #endregion
        #region Events
        /// <summary>
        /// Declared as events, so code outside this class can only add or remove handlers; raising
        /// goes through the CallEvent methods.
        /// </summary>
        public event System.Action EventApplyGameSettings;
        public event System.Action EventUpdateAudioState;
        public event System.Action EventSaveCurrentAudioStates;
        public event System.Action EventPlayGame;
        public event System.Action EventLoadMainMenu;
        public event System.Action EventTogglePause;
        public event System.Action EventUnPause;
        public event System.Action EventShowEpisodes;
        public event System.Action EventResetProgress;
        public event System.Action EventBackButtonClicked;
        public event System.Action EventShowShopNotification;
        public event System.Action EventHideShopNotification;
        public event System.Action EventShowAlchemyNotification;
        public event GameManagerButtonEventHandler EventUIButtonClicked;
        public event GameManagerAchievementProgressEventHandler EventReportProgress;
        public event GameManagerAchievementProgressEventHandler EventIncrementProgress;
        public event System.Action<int> EventSelectEpisode;
        public event System.Action<int> EventAddExtraCourage;
        public event System.Action<int> EventIncreaseCourage;
        public event System.Action<int> EventDecreaseCourage;
        public event System.Action EventBuyCouragePotion;
        public event GameManagerArrayEventHandler EventFillPotionBar;
        public event System.Action<int> EventUsePotionInSlot;
        public event System.Action EventPotionBarPositionChanged;
        public event System.Action EventTryResurrectPlayer;
        public event System.Action EventShowWelcomeReward;
        public event System.Action<float> EventHideAlchemyNotification;
        public event System.Action EventSceneLoaded;
        public event GameManagerSceneEventHandler EventLoadScene;
        public event GameManagerSceneEventHandler EventLoadSceneWithoutSplash;
        public event System.Action EventShowDailyQuests;
        public event System.Action EventShowDailyReward;
        public event System.Action EventShowFortuneWheel;
        public event GameManagerFloatEventHandler EventSetTimeScale;
        public event System.Action EventShowOverlay;
        public event System.Action EventHideOverlay;
        public event GameManagerDialogEventHandler EventShowConfirmationDialog;
        public event GameManagerNotificationWithTitleEventHandler EventShowNotificationWithTitle;
        public event GameManagerNotificationEventHandler EventShowNotification;
        public event GameManagerActionBarEventHandler EventShowActionBar;
        public event GameManagerBuySlotEventHandler EventShowBuyPotionSlotDialog;
        public event GameManagerBoolEventHandler EventEnablePauseCountDown;
        public event GameManagerRewardEventHandler EventShowReward;
        public event GameManagerRewardEventHandler EventAddReward;
        public event GameManagerFloatingTextEventHandler EventShowFloatingText;
        public event GameManagerShareTextEventHandler EventShareText;
        public event System.Action EventRemoveAdsClicked;
        /// <summary>
        /// Lacks the Event prefix, but is raised by CallEventRestorePurchases like the rest.
        /// </summary>
        public event System.Action RestorePurchases;
	    public event System.Action EventHideLevelsPanel;
        public event System.Action EventRemoveAds;
        public event System.Action EventRateUs;
        public event GameManagerLocalNotificationEventHandler EventSendLocalNotification;
        #endregion

        #region MonoBehaviour Functions
        void Start()
        {
            // In the editor the frame rate is left at its default.
            if (Application.isEditor)
            {
                return;
            }

            // A limitFrameRate of 30 sets targetFrameRate to 30; a value of 0 or less, or missing
            // settings, leaves it unchanged.
            if (Settings.gameSettings != null && Settings.gameSettings.limitFrameRate > 0)
            {
                Application.targetFrameRate = Settings.gameSettings.limitFrameRate;
            }
        }
        #endregion

        #region Call Events
        public void CallEventApplyGameSettings()
        {
            // ?.Invoke reads the delegate once; it is null when there are no subscribers, so the
            // call is skipped.
            EventApplyGameSettings?.Invoke();
        }
        public void CallEventUpdateAudioState()
        {
            EventUpdateAudioState?.Invoke();
        }
        public void CallEventSaveCurrentAudioStates()
        {
            EventSaveCurrentAudioStates?.Invoke();
        }
        public void CallEventPlayGame()
        {
            EventPlayGame?.Invoke();
        }
        public void CallEventLoadMainMenu()
        {
            EventLoadMainMenu?.Invoke();
        }
        public void CallEventShowEpisodes()
        {
            EventShowEpisodes?.Invoke();
        }
        public void CallEventResetProgress()
        {
            EventResetProgress?.Invoke();
        }
        /// <summary>
        /// GameManager_GameQuit handles this by offering a quit dialog.
        /// </summary>
        public void CallEventBackButtonClicked()
        {
            EventBackButtonClicked?.Invoke();
        }
        public void CallEventShowShopNotification()
        {
            EventShowShopNotification?.Invoke();
        }
        public void CallEventHideShopNotification()
        {
            EventHideShopNotification?.Invoke();
        }
        public void CallEventShowAlchemyNotification()
        {
            EventShowAlchemyNotification?.Invoke();
        }
        /// <summary>
        /// The delay defaults to 1 and is passed through unchanged.
        /// </summary>
        public void CallEventHideAlchemyNotification(float delay = 1)
        {
            EventHideAlchemyNotification?.Invoke(delay);
        }
        public void CallEventBuyCouragePotion()
        {
            EventBuyCouragePotion?.Invoke();
        }
        public void CallEventUIButtonClicked(string buttonName)
        {
            EventUIButtonClicked?.Invoke(buttonName);
        }
        public void CallEventReportProgress(Achievement achievement, int progress)
        {
            EventReportProgress?.Invoke(achievement, progress);
        }
        public void CallEventIncrementProgress(Achievement achievement, int progress)
        {
            EventIncrementProgress?.Invoke(achievement, progress);
        }
        public void CallEventSelectEpisode(int episodeIndex)
        {
            EventSelectEpisode?.Invoke(episodeIndex);
        }
        public void CallEventAddExtraCourage(int count)
        {
            EventAddExtraCourage?.Invoke(count);
        }
        public void CallEventIncreaseCourage(int count)
        {
            EventIncreaseCourage?.Invoke(count);
        }
        public void CallEventDecreaseCourage(int count)
        {
            EventDecreaseCourage?.Invoke(count);
        }
        public void CallEventUsePotionInSlot(int slotIndex)
        {
            EventUsePotionInSlot?.Invoke(slotIndex);
        }
        public void CallEventTogglePause()
        {
            EventTogglePause?.Invoke();
        }
        public void CallEventUnPause()
        {
            EventUnPause?.Invoke();
        }
        public void CallEventPotionBarPositionChanged()
        {
            EventPotionBarPositionChanged?.Invoke();
        }
        public void CallEventTryResurrectPlayer()
        {
            EventTryResurrectPlayer?.Invoke();
        }
        public void CallEventShowWelcomeReward()
        {
            EventShowWelcomeReward?.Invoke();
        }
        /// <summary>
        /// Raised by GameManager_LoadScene once the startup overlay has faded out.
        /// </summary>
        public void CallEventSceneLoaded()
        {
            EventSceneLoaded?.Invoke();
        }
        public void CallEventShowDailyQuests()
        {
            EventShowDailyQuests?.Invoke();
        }
        public void CallEventShowDailyReward()
        {
            EventShowDailyReward?.Invoke();
        }
        /// <summary>
        /// GameManager_FortuneWheel shows the wheel only after the Alchemy tutorial and only on a
        /// new day index.
        /// </summary>
        public void CallEventShowFortuneWheel()
        {
            EventShowFortuneWheel?.Invoke();
        }
        public void CallEventShowOverlay()
        {
            EventShowOverlay?.Invoke();
        }
        public void CallEventHideOverlay()
        {
            EventHideOverlay?.Invoke();
        }
        public void CallEventRemoveAds()
        {
            EventRemoveAds?.Invoke();
        }
        public void CallEventRateUs()
        {
            EventRateUs?.Invoke();
        }
        public void CallEventRemoveAdsClicked()
        {
            EventRemoveAdsClicked?.Invoke();
        }
        public void CallEventRestorePurchases()
        {
            RestorePurchases?.Invoke();
        }
	    public void CallEventHideLevelsPanel()
        {
            EventHideLevelsPanel?.Invoke();
        }
        public void CallEventFillPotionBar(int[] items, int[] amount)
        {
            EventFillPotionBar?.Invoke(items, amount);
        }
        public void CallEventEnablePauseCountDown(bool value)
        {
            EventEnablePauseCountDown?.Invoke(value);
        }
        public void CallEventSetTimeScale(float timeScale)
        {
            EventSetTimeScale?.Invoke(timeScale);
        }
        /// <summary>
        /// The default of -1 means the overlay fade-in starts without delay.
        /// </summary>
        public void CallEventLoadScene(int sceneIndex, float loadDelay = -1)
        {
            EventLoadScene?.Invoke(sceneIndex, loadDelay);
        }
        /// <summary>
        /// Unlike CallEventLoadScene, the handler loads the scene asynchronously and holds
        /// activation until the overlay is opaque.
        /// </summary>
        public void CallEventLoadSceneWithoutSplash(int sceneIndex, float loadDelay = -1)
        {
            EventLoadSceneWithoutSplash?.Invoke(sceneIndex, loadDelay);
        }
        /// <summary>
        /// GameManager_GameQuit raises this with its quit dialog settings.
        /// </summary>
        public void CallEventShowConfirmationDialog(DialogSettings dialogSettings)
        {
            EventShowConfirmationDialog?.Invoke(dialogSettings);
        }
        /// <summary>
        /// lifeTime defaults to 5 and is passed to UIManager.ShowNotification by
        /// GameManager_Notification.
        /// </summary>
        public void CallEventShowNotificationWithTitle(string titleTerm, string notificationTerm, Color color, float lifeTime = 5f)
        {
            EventShowNotificationWithTitle?.Invoke(titleTerm, notificationTerm, color, lifeTime);
        }
        public void CallEventShowNotification(string notificationTerm, Color color, float lifeTime = 5f)
        {
            EventShowNotification?.Invoke(notificationTerm, color, lifeTime);
        }
        /// <summary>
        /// isRealTime defaults to false.
        /// </summary>
        public void CallEventShowActionBar(Sprite sprite, Color color, float duration, bool isRealTime = false)
        {
            EventShowActionBar?.Invoke(sprite, color, duration, isRealTime);
        }
        public void CallEventShowBuyPotionSlotDialog(UnityAction callback)
        {
            EventShowBuyPotionSlotDialog?.Invoke(callback);
        }
        /// <summary>
        /// callback defaults to null, so a reward can be shown with nothing to run afterward.
        /// </summary>
        public void CallEventShowReward(Reward reward, UnityAction callback = null)
        {
            EventShowReward?.Invoke(reward, callback);
        }
        /// <summary>
        /// The fortune wheel raises this before CallEventShowReward for the same reward.
        /// </summary>
        public void CallEventAddReward(Reward reward, UnityAction callback = null)
        {
            EventAddReward?.Invoke(reward, callback);
        }
        public void CallEventShowFloatingText(FloatingText floatingText)
        {
            EventShowFloatingText?.Invoke(floatingText);
        }
        public void CallEventShareText(string subject, string body, bool captureScreenshoot)
        {
            EventShareText?.Invoke(subject, body, captureScreenshoot);
        }
        /// <summary>
        /// GameManager_LocalNotifications drops the notification when the saved notifications
        /// setting is off.
        /// </summary>
        public void CallEventSendLocalNotification(Notification notification)
        {
            EventSendLocalNotification?.Invoke(notification);
        }
        #endregion
    }
}
