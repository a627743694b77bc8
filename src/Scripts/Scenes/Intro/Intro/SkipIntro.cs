using System;
using System.Collections;
using DoozyUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace MelteVan
{
    /// <summary>
    /// The first click jumps the timeline to its end; later clicks load the menu. A click on the
    /// privacy policy text is the one exception and does not leave the intro.
    /// </summary>
    public class SkipIntro : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] protected PlayableDirector playableDirector;
        [SerializeField] protected CameraShakeHandler cameraShakeHandler;
        [SerializeField] protected bool showSkipButton;
        [SerializeField] protected float skipDelay;
        [SerializeField] protected Button skipButton;
        [SerializeField] protected TMPro.TextMeshPro privacyPolicyText;

        private UIElement buttonElement;
        private bool introSkipped;

        private void Awake()
        {
            buttonElement = skipButton.GetComponentInParent<UIElement>();
            skipButton.onClick.AddListener(OnSkipButtonClick);
        }

        private void Start()
        {
            GameState.applicationStartTime = DateTime.MinValue;

            if (GameState.showIntroFromTavern)
            {
                privacyPolicyText.enabled = false;
            }
            else
            {
                Analytics_Master.Instance.CallEventSendAnalyticsEvent("intro_start");
            }

            playableDirector.stopped += HandleIntroFinished;
        }

        private void OnSkipButtonClick()
        {
            // Coming from the tavern, any click goes straight back to the menu, and IntroShowed is
            // not saved.
            if (GameState.showIntroFromTavern)
            {
                SceneManager.LoadScene((int)SceneIndex.Menu);
            }
            else if (!introSkipped)
            {
                cameraShakeHandler.duration = 0.0f;
                playableDirector.time = 5000.0f;
                // Marking the intro as skipped makes the next click take the branch that loads the
                // menu.
                introSkipped = true;
                Analytics_Master.Instance.CallEventSendAnalyticsEvent("intro_skip");
            }
            else
            {
                if (Camera.main == null)
                {
                    return;
                }

                var hit2D = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition));

                // A ray that hits nothing also counts as a wish to leave; only a hit on the
                // privacy text keeps the intro open.
                if (hit2D.transform == null || hit2D.transform.gameObject != privacyPolicyText.gameObject)
                {
                    Analytics_Master.Instance.CallEventSendAnalyticsEvent("intro_complete");
                    LoadMenu();
                }
            }
        }

        private void LoadMenu()
        {
            PlayerPrefsHelper.Save(GamePrefs.IntroShowed, true);

            LoadingScreenManager.LoadScene(GameState.saveData.tutorialFinished ? (int)SceneIndex.Menu : 4);
        }

        private IEnumerator ShowSkipButtonAfterDelay()
        {
            yield return new WaitForSeconds(skipDelay);
            buttonElement.Show();
        }

        private void HandleIntroFinished(PlayableDirector director)
        {
            // Letting the timeline run to its end counts as skipping, so the next click loads the
            // menu.
            introSkipped = true;
            buttonElement.Show();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (showSkipButton)
            {
                buttonElement.Show();
            }
        }
    }
}
