/*
 * Fades a fullscreen interstitial for the global promo in and out through a CanvasGroup. Showing
 * it resets the fade timer, asks RogueCrossPromo for the large image and icon sprites, and fires
 * the shown hook. The main component's Update calls Tick while the screen is active or
 * transitioning. SpriteLoaded routes each arriving sprite by name, and the buttons hand clicks
 * back to RogueCrossPromo or start a 0.2 second fade-out.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RCP {
    public class RogueCrossPromo_FullScreenPromo : MonoBehaviour {
        public CanvasGroup canvasGroup;

        public Image gameImage;
        public Image gameIcon;
        public TextMeshProUGUI nameLabel;

        /// <summary>
        /// Held for matching arriving sprites and for reporting the close event.
        /// </summary>
        RogueCrossPromo.GlobalGameData currentGame;

        float transitionDuration;
        float transitionTimer;
        bool isActive = false;

        /// <summary>
        /// Uses unscaled time so fades run while timeScale is 0. For example, with duration 0.2 and
        /// timer 0.05, InverseLerp gives 0.75, so alpha is 0.75 when showing and 0.25 when hiding.
        /// The object is deactivated when a hide finishes.
        /// </summary>
        public void Tick() {
            if (transitionTimer > 0.0f) {
                transitionTimer -= Time.unscaledDeltaTime;
                if (isActive) {
                    canvasGroup.alpha = Mathf.Lerp(0.0f, 1.0f, Mathf.InverseLerp(transitionDuration, 0.0f, transitionTimer));
                } else { 
                    canvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, Mathf.InverseLerp(transitionDuration, 0.0f, transitionTimer));
                    if (transitionTimer <= 0.0f && !isActive) { gameObject.SetActive(false); }
                }
            }
        }

        public void ShowFullscreenPromo(float transitionDuration, RogueCrossPromo.GlobalGameData game) {
            // currentGame is set before GetSprite, because GetSprite may call SpriteLoaded
            // synchronously.
            this.transitionDuration = transitionTimer = transitionDuration;
            gameObject.SetActive(true);
            canvasGroup.alpha = 0.0f;
            isActive = true;

            currentGame = game;
            nameLabel.text = game.appName;

            RogueCrossPromo.Instance.GetSprite(game.largeImage, SpriteLoaded, null, currentGame);
            RogueCrossPromo.Instance.GetSprite(game.iconImage, SpriteLoaded, null, currentGame);

            if (RogueCrossPromo.Instance.crosspromo_interstitial_shown != null) {
                RogueCrossPromo.Instance.crosspromo_interstitial_shown(game.androidBundleId);
            } else Debug.LogError("RCP: No callback for CrossPromo_Interstitial_Shown, analytics not implemented?");
        }

        public void HideFullscreenPromo(float transitionDuration) {
            this.transitionDuration = transitionTimer = transitionDuration;
            // A duration of zero or less deactivates at once, since Tick only acts while the timer
            // is positive.
            if (transitionDuration <= 0.0f) { gameObject.SetActive(false); }
            isActive = false;
        }

        public void SpriteLoaded(Sprite sprite, RogueCrossPromo.PromoGameData game, RogueCrossPromo.GlobalGameData globalGame, string spriteId) {
            // If both names are equal, only gameImage receives the sprite.
            if (spriteId == currentGame.largeImage) { gameImage.sprite = sprite; } else
            if (spriteId == currentGame.iconImage) { gameIcon.sprite = sprite; }
        }

        public void OnClickDownload() {
            RogueCrossPromo.Instance.OnClickedFullscreenPromo();
        }
        public void OnClickClose() {
            HideFullscreenPromo(0.2f);

            if (RogueCrossPromo.Instance.crosspromo_interstitial_closed != null) {
                RogueCrossPromo.Instance.crosspromo_interstitial_closed(currentGame.androidBundleId);
            } else Debug.LogError("RCP: No callback for CrossPromo_Interstitial_Closed, analytics not implemented?");
        }

        public bool IsActive() { return isActive; }
        public bool IsIntransition() { return transitionTimer > 0.0f; }
    }
}
