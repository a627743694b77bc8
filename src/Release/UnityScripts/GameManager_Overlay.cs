/*
 * Dims the screen with the scene's shared overlay Image when the master raises show or hide. Show
 * stops running tweens, resets alpha to zero, activates the image and fades it to 0.7 over 0.5
 * seconds. Hide fades to zero and deactivates the image when the fade completes. Both tweens use
 * SetUpdate(true), so they run independently of Time.timeScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    public class GameManager_Overlay : MonoBehaviour
    {
        #region Properties
        Image screenOverlay;

        float lastDelay;

        const float showHideDuration = 0.5f;
        const float alphaValue = 0.7f;
        #endregion

        #region MonoBehaviour Functions
        void Awake()
        {
            SetInitialReferences();
        }
        void OnEnable()
        {
            // Runs in Awake and again here, and each call deactivates the overlay, so re-enabling
            // the component hides it.
            SetInitialReferences();

            MasterSingleton<GameManager_Master>.Instance.EventShowOverlay += ShowOverlay;
            MasterSingleton<GameManager_Master>.Instance.EventHideOverlay += HideOverlay;
        }
        void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance != null)
            {
                MasterSingleton<GameManager_Master>.Instance.EventShowOverlay -= ShowOverlay;
                MasterSingleton<GameManager_Master>.Instance.EventHideOverlay -= HideOverlay;
            }
        }
        #endregion

        void SetInitialReferences()
        {
            screenOverlay = SceneReferences.GetReference<ScreenOverlayRefs>().screenOverlay;
            screenOverlay.gameObject.SetActive(false);
        }
        void ShowOverlay()
        {
            // Killing first stops an in-progress hide, whose completion would otherwise deactivate
            // the overlay just shown.
            screenOverlay.DOKill();
            screenOverlay.color = screenOverlay.color.GetChangedAlpha(0);
            screenOverlay.gameObject.SetActive(true);
            screenOverlay.DOFade(alphaValue, showHideDuration).SetUpdate(true);
        }
        void HideOverlay()
        {
            // The image stays active while fading and is deactivated only in OnComplete.
            screenOverlay.DOFade(0f, showHideDuration).SetUpdate(true).OnComplete(() =>{ screenOverlay.gameObject.SetActive(false); });
        }
    }
}
