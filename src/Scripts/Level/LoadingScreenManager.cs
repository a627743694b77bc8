/*
 * Moves between scenes through an intermediate loading scene. The static LoadScene stores the
 * target index and opens that scene. Start then fades its overlay away and begins an asynchronous
 * load of the target while a progress bar fills. Once loading is done, the overlay fades back in,
 * and only when it is opaque does LoadCompleted unload the loading scene (additive) or let the
 * target activate (single).
 */
using DG.Tweening;
using DoozyUI;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Функции загрузки сцены после прогрузки сцены-загрузчика
// Сценеа этот скрипт там прогружается через LoadScene, для того, чтобы была тайминговая возможность проиграть анимацию затухания

namespace MelteVan
{
    public class LoadingScreenManager : MonoBehaviour
    {
        const int loadingSceneIndex = 1;
        /// <summary>
        /// sceneToLoad is static so it survives the switch into the loading scene. A value of -1
        /// means nothing was requested, and Start does nothing.
        /// </summary>
        public static int sceneToLoad = -1;

        [Header("Loading Visuals")]
        public Image loadingIcon;
        public Image loadingDoneIcon;
        public I2.Loc.Localize loadingTextLocalize;
        public Image progressBar; //прогресс лоадера в цифрах. 0,000001->1
        public UIElement fadeOverlay;
        public Image background;

        private CanvasGroup fadeOverlayCanvasGroup;
        private Tweener progressTweener;
        public float waitOnLoadEnd = 0.25f;

        [Header("Loading Settings")]
        public LoadSceneMode loadSceneMode;
        public ThreadPriority loadThreadPriority;

        [Header("Other")]
        public AudioListener audioListener;

        private AsyncOperation operation;
        private Scene currentScene;

        public static bool waitForSaveLoaded = false;

        static public void LoadScene(int levelNum, bool _waitForSaveLoaded = false)    
        {

            // Priority is raised to High here for the switch into the loading scene, and
            // StartOperation later applies loadThreadPriority for the real load.
            Application.backgroundLoadingPriority = ThreadPriority.High;
            // sceneToLoad - в какую сцену мы хотим перейти
            sceneToLoad = levelNum;
            waitForSaveLoaded = _waitForSaveLoaded;
            // здесь сцена №1, чтобы была анимация проигрышэффекктов на cтолкновение слоев и т.п. перед подгрузкой другой сцены   
            SceneManager.LoadScene(loadingSceneIndex);
        }

        private void Start()
        {
            if (sceneToLoad < 0)
            {
                return;
            }

            fadeOverlay.gameObject.SetActive(true);
            fadeOverlayCanvasGroup = fadeOverlay.GetComponent<CanvasGroup>();
            fadeOverlay.Show(true);

            // Time scale is reset to 1 so scaled-time tweens, such as the final progress fill,
            // advance even if the previous scene left the game paused.
            Time.timeScale = 1;
            currentScene = SceneManager.GetActiveScene();

            FadeIn(); //проиграли анимацию
            StartCoroutine(LoadAsync(sceneToLoad));
        }

        IEnumerator LoadAsync(int levelNum)
        {
            ShowLoadingVisuals();          // задаем анимацию загрузки
            // The load starts only after the fade overlay is almost fully transparent, plus one
            // extra frame.
            while (fadeOverlayCanvasGroup.alpha > 0.0001)
            {
                yield return null;
            }
            yield return null;

            StartOperation(levelNum);       // загрузка сцены

            // Wait until we are done loading the scene 
            // пока загрузка не будет завершена , обновляем анимацию загрузки в процентах
            float lastProgress = 0f;

            while (DoneLoading() == false)
            {

                yield return null;
                // The bar is retweened only when real progress has changed and is ahead of the
                // bar, so the placeholder fill is never pulled back. For example, progress of 0.6
                // with the bar at 0.45 tweens to 0.6 over 0.4 s.
                if (Mathf.Approximately(operation.progress, lastProgress) == false
                      && operation.progress > progressBar.fillAmount) 
                {
                    //анимация загрузки 
                    progressTweener.Kill();
                    progressTweener = progressBar.DOFillAmount(operation.progress, 0.4f);
                    lastProgress = operation.progress;
                }
            }

            if (loadSceneMode == LoadSceneMode.Additive)
            {
                // In additive mode this scene stays loaded beside the new one, so its audio
                // listener is switched off.
                audioListener.enabled = false;
            }


            // что делать после загрузки сцены: убрать анимацию, затухание и переход в сцену-загрузчик

            ShowCompletionVisuals();
            // FadeOut shows the overlay again and starts LoadCompleted, which finishes the switch
            // once the overlay is opaque.
            FadeOut();
        }

        // начинаем загружать сцену 
        void StartOperation(int levelNum)
        {

            Application.backgroundLoadingPriority = loadThreadPriority;
            operation = SceneManager.LoadSceneAsync(levelNum, loadSceneMode);

            if (loadSceneMode == LoadSceneMode.Single)
            {
                // In single mode activation waits for the fade-out, and Unity holds progress at
                // 0.9 meanwhile.
                operation.allowSceneActivation = false;
            }
        }

        bool DoneLoading()
        {
            // Additive loads finish on isDone, while single loads finish on the 0.9 ceiling
            // reached while activation is held.
            return (loadSceneMode == LoadSceneMode.Additive && operation.isDone) ||
                   (loadSceneMode == LoadSceneMode.Single && operation.progress >= 0.9f);
        }

        void FadeIn()
        {
            fadeOverlay.gameObject.SetActive(true);
            fadeOverlay.Hide(false);
        }

        void FadeOut()
        {
            StartCoroutine(LoadCompleted());
            fadeOverlay.gameObject.SetActive(true);
            fadeOverlay.Show(false);
        }

        IEnumerator LoadCompleted()
        {
            while (fadeOverlayCanvasGroup.alpha < 0.99f)
            {
                yield return null;
            }

            // Additive mode unloads this loading scene by name. Single mode lets the held scene
            // activate, which replaces this one.
            if (loadSceneMode == LoadSceneMode.Additive)
            {
                //разгружаем scene-loading
                SceneManager.UnloadSceneAsync(currentScene.name);  
            }
            else
            {
                operation.allowSceneActivation = true;
            }

        }

        void ShowLoadingVisuals()
        {
            loadingIcon.gameObject.SetActive(true);
            loadingDoneIcon.gameObject.SetActive(false);
            progressBar.fillAmount = 0f;

            if (loadSceneMode == LoadSceneMode.Single)
            {
                // This is a placeholder fill toward 0.9 over 5 s on unscaled time, so the bar
                // moves before real progress reports arrive.
                progressTweener = progressBar.DOFillAmount(0.9f, 5f)
                                                         .SetUpdate(true);
            }

            loadingTextLocalize.SetTerm("Unsorted/Loading");
        }

        void ShowCompletionVisuals()
        {
            loadingIcon.gameObject.SetActive(false);
            loadingDoneIcon.gameObject.SetActive(true);
            progressTweener.Kill();
            // The bar completes to full over 0.4 s, and only then does the text switch to the done
            // term.
            progressBar.DOFillAmount(1f, 0.4f)
                                .OnComplete(() => loadingTextLocalize.SetTerm("Unsorted/Loading done"));
        }

    }
}
