/*
 * Drives the first loading screen. It fades the logo in, starts a pulsing loading text after a
 * third of logoDuration, and sends start-up analytics and install or launch events. Loading the
 * next scene begins only when the social manager reports its data loaded. Activation waits until
 * the load reaches 0.9 and logoDuration has passed, a wait that SkipLogo can cut short.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MelteVan
{
    public class LoadFirstScene : MonoBehaviour
    {
        [SerializeField]
        protected Image logoVignette = null;

        public float logoDuration = 3f;

        public Localize loadingTextLocalize;
        public TMPro.TextMeshProUGUI loadingText;

        private AsyncOperation operation;
        private const float flashDuration = 1.4f;
        /// <summary>
        /// startTime is the reference for the minimum logo time, and SkipLogo moves it far into the
        /// past.
        /// </summary>
        private DateTime startTime; //запуск сцены игры 
        private bool loadingDone;

        private void Awake()
        {
            GameState.applicationStartTime = DateTime.Now;
        }

        private void OnEnable()
        {
            Singleton<SocialManager_Master>.Instance.EventDataLoaded += HandleDataLoaded;
        }

        private void OnDisable()
        {
            if (Singleton<SocialManager_Master>.Instance != null)
            {
                Singleton<SocialManager_Master>.Instance.EventDataLoaded -= HandleDataLoaded;
            }
        }

        private void Start()
        {
            MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent("app_begin_load", null);
            loadingText.color = Colors.GetChangedAlpha(loadingText.color, 0f);
            logoVignette.color = Colors.GetChangedAlpha(logoVignette.color, 0f);
            startTime = DateTime.Now;

            SendAdjustEvent();
            StartCoroutine(ShowLoadingText());
            logoVignette.DOFade(1f, 2f);
        }

        private IEnumerator ShowLoadingText()
        {
            // The loading text appears after a third of the logo time. For example, a logoDuration
            // of 3 s gives a 1 s delay.
            float delay = logoDuration / 3;
            yield return new WaitForSeconds(delay);

            loadingText.DOFade(1f, flashDuration)
                                  .OnComplete(FlashLoadingText);
        }

        private void FlashLoadingText()
        {
            // Above 0.9 alpha the text fades out with InQuint, otherwise it fades in with
            // OutQuint. Each completion calls this method again, so the pulse runs until DOKill in
            // WaitForSceneLoaded.
            float aValue = loadingText.color.a > 0.9 ? 0f : 1f;
            Ease ease = loadingText.color.a > 0.9 ? Ease.InQuint : Ease.OutQuint;
            loadingText.DOFade(aValue, flashDuration)
                                  .SetEase(ease)
                                  .OnComplete(FlashLoadingText);
        }

        private int GetNextSceneIndex()
        {
            // A first launch, judged by the IntroShowed pref, goes to scene 2. After that, an
            // unfinished tutorial goes to scene 4, otherwise the game goes to the menu.
            if (PlayerPrefsHelper.GetBool(GamePrefs.IntroShowed, false) == false)
            {
                return 2;
            }
            return GameState.saveData.tutorialFinished == false ? 4 : (int)SceneIndex.Menu;
        }


        private void SendAdjustEvent()
        {
            // The same IntroShowed check picks the install token before the intro was shown and
            // the launch token afterwards.
            Singleton<IntegrationManager_Master>.Instance.CallEventSendAdjustEvent(
                PlayerPrefsHelper.GetBool(GamePrefs.IntroShowed, false) == false ? 
                    AdjustTokens.AppInstall : AdjustTokens.AppLaunch);
        }

        private void StartLoadNextScene()
        {
            int nextSceneIndex = GetNextSceneIndex();
            operation = SceneManager.LoadSceneAsync(nextSceneIndex, LoadSceneMode.Single);
            // Activation is held back so the new scene cannot replace this one before the logo
            // time has passed.
            operation.allowSceneActivation = false;
            StartCoroutine(WaitForSceneLoaded());
        }

        private IEnumerator WaitForSceneLoaded()
        {
            Debug.Log("WaitForSceneLoaded start");
            yield return null;
            while (loadingDone == false)
            {
                UpdateDoneLoading();
                yield return null;
            }
            Debug.Log("WaitForSceneLoaded completed");
            // This stops the endless flash loop before the scene activates.
            loadingText.DOKill();
            operation.allowSceneActivation = true;
        }

        private void UpdateDoneLoading()
        {
            if (operation == null)
            {
                return;
            }
            // While activation is held, Unity reports progress only up to 0.9, so 0.9 counts as
            // loaded.
            loadingDone = operation.progress >= 0.9f;
            // Even a loaded scene waits until logoDuration seconds have passed since Start.
            if ((DateTime.Now - startTime).TotalSeconds < logoDuration)
            {
                loadingDone = false;
            }
        }

        public void SkipLogo()
        {
            // DateTime.MinValue makes the elapsed time huge, so the next poll no longer waits for
            // the logo.
            startTime = DateTime.MinValue;
        }

        private void HandleDataLoaded()
        {
            Debug.Log("!!!Data loaded from local or cloud storage, begin loading next scene!!!");
            StartLoadNextScene();
        }
    }
}
