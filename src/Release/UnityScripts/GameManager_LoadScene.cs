/*
 * Runs scene transitions behind a fading load overlay. When the component is created, the overlay
 * is shown at once and then hidden in Start, and a coroutine waits for its alpha to reach near
 * zero before raising EventSceneLoaded and the inspector events. Load requests save data and fade
 * the overlay in. Once it is almost opaque, a request either hands the index to
 * LoadingScreenManager or lets a background async load activate. The sceneLoaded hook resets
 * timeScale for four build indices.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace MelteVan
{
    public class GameManager_LoadScene : MonoBehaviour
    {
        /// <summary>
        /// Invoked once per component after the startup overlay has faded out, and after
        /// EventSceneLoaded subscribers.
        /// </summary>
        [SerializeField] protected UnityEvent SceneLoadedEvents = new UnityEvent();

        LoadOverlayRefs loadOverlayRefs;
        CanvasGroup overlayCanvasGroup;

        #region MonoBehaviour Functions
        void Awake()
        {
            // Awake runs before OnEnable, so the overlay references exist before any load request
            // can arrive.
            SetInitialReferences();
        }
        void OnEnable()
        {
            CheckAsserts();

            SceneManager.sceneLoaded += OnSceneFinishedLoading;

            MasterSingleton<GameManager_Master>.Instance.EventLoadScene += LoadScene;
            MasterSingleton<GameManager_Master>.Instance.EventLoadSceneWithoutSplash += LoadSceneWithoutSplash;
        }
        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneFinishedLoading;
            if (MasterSingleton<GameManager_Master>.Instance == null)
            {
                return;
            }
            
            MasterSingleton<GameManager_Master>.Instance.EventLoadScene -= LoadScene;
            MasterSingleton<GameManager_Master>.Instance.EventLoadSceneWithoutSplash -= LoadSceneWithoutSplash;
        }

        #endregion
        void SetInitialReferences()
        {
            loadOverlayRefs = SceneReferences.GetReference<LoadOverlayRefs>();
            overlayCanvasGroup = loadOverlayRefs.loadOverlayCanvasGroup;
            loadOverlayRefs.loadOverlay.startHidden = false;
            // The overlay starts visible, so the freshly loaded scene stays covered until Start
            // hides it.
            loadOverlayRefs.loadOverlay.Show(true);
            StartCoroutine(SceneLoaded());
        }
        void Start()
        {
            // Starts the hide animation that the SceneLoaded coroutine started in Awake is waiting
            // on.
            loadOverlayRefs.loadOverlay.Hide(false);
        }
        void CheckAsserts()
        {
        }
        IEnumerator<YieldInstruction> SceneLoaded()
        {
            // Compares against 0.0001 rather than exactly zero.
            while (overlayCanvasGroup.alpha > 0.0001)
            {
                yield return null;
            }

            MasterSingleton<GameManager_Master>.Instance.CallEventSceneLoaded();

            SceneLoadedEvents.Invoke();
        }
        void LoadSceneWithoutSplash(int sceneIndex, float showOverlayDelay)
        {
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();

            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneIndex);
            // Loading proceeds in the background, but the scene cannot replace the current one
            // until activation is allowed.
            operation.allowSceneActivation = false;

            if (loadOverlayRefs != null)
            {
                // A delay of -1, the default from the master's CallEvent methods, becomes 0; for
                // example 0.3 starts the fade-in after 0.3 seconds.
                loadOverlayRefs.loadOverlay.inAnimations.fade.startDelay = (showOverlayDelay != -1f) ? showOverlayDelay : 0;
                loadOverlayRefs.loadOverlay.gameObject.SetActive(true);
                loadOverlayRefs.loadOverlay.Show(false);
                StartCoroutine(SceneLoaded(operation));
            }
            else
            {
                // Without an overlay, the scene activates as soon as it finishes loading.
                operation.allowSceneActivation = true;
                Log.Error("overlay is not set in scene {0}", SceneManager.GetActiveScene().name);
            }
        }
        void LoadScene(int sceneIndex, float showOverlayDelay)
        {
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();

           
            if (loadOverlayRefs.loadOverlay != null)
            {              
                loadOverlayRefs.loadOverlay.inAnimations.fade.startDelay = (showOverlayDelay != -1f) ? showOverlayDelay : 0;
                loadOverlayRefs.loadOverlay.gameObject.SetActive(true);
                loadOverlayRefs.loadOverlay.Show(false);
                // LoadingScreenManager is called only after the overlay has covered the screen.
                StartCoroutine(StartLoadScene(sceneIndex));
            }
            else
            {
                LoadingScreenManager.LoadScene(sceneIndex, false);
                Log.Error("overlay is not set in scene {0}", SceneManager.GetActiveScene().name);
            }
        }
       
        IEnumerator<YieldInstruction> SceneLoaded(AsyncOperation operation)
        {
            // Waits until the overlay is at least 0.99 opaque so the scene switch is hidden.
            while (loadOverlayRefs.loadOverlayCanvasGroup.alpha < 0.99f)
            {
                yield return null;
            }

            // Leaving the Menu scene adds a further 0.5 second before activation; any other scene
            // activates immediately.
            if (SceneManager.GetActiveScene().buildIndex == (int)SceneIndex.Menu)
            {
                StartCoroutine(ActivateSceneAfterDelay(operation));
            }
            else
            {
                operation.allowSceneActivation = true;
            }
        }
        IEnumerator<WaitForSeconds> ActivateSceneAfterDelay(AsyncOperation operation)
        {
            // WaitForSeconds follows Time.timeScale, so at a timeScale of 0 it does not complete.
            yield return new WaitForSeconds(0.5f);

            operation.allowSceneActivation = true;
        }
        IEnumerator<YieldInstruction> StartLoadScene(int sceneIndex)
        {
            while (loadOverlayRefs.loadOverlayCanvasGroup.alpha < 0.99f)
            {
                yield return null;
            }

            LoadingScreenManager.LoadScene(sceneIndex, false);
        }
        void OnSceneFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            // Build indices 0 to 3 reset timeScale; any other index keeps its current value.
            if (scene.buildIndex == 0 || scene.buildIndex == 2 || scene.buildIndex == 1 || scene.buildIndex == 3)
            {
                #region UnPause on scene finish to workaround bug in DOTween when sequences with unscaledtime are kept
                Time.timeScale = 1f;
                #endregion
            }
        }
    }
}
