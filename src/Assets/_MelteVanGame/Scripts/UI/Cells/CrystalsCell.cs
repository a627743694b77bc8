/*
 * Shows the player's crystal balance on a UI counter and animates it when the balance changes. On
 * enable the text is set straight from GameState.saveData, and the cell subscribes to
 * Inventory_Master's balance event. Each event compares the displayed number with the saved one,
 * counts the text toward the new value with a scale punch, and plays the crystal particles inward
 * for a gain or outward for a loss.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace MelteVan
{
    public class CrystalsCell : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI amountText;

        [SerializeField]
        protected ParticleSystem CrystalsParticle;
        private Tweener lastTweener;

        private readonly Vector3 punchScale = new Vector3(0.2f, 0.2f, 0.2f);

        private void OnEnable()
        {
            UpdateText(false);

            MasterSingleton<Inventory_Master>.Instance.EventCrystalsBalanceChanged += UpdateCrystalsCell;
        }

        private void OnDisable()
        {
            MasterSingleton<Inventory_Master>.Instance.EventCrystalsBalanceChanged -= UpdateCrystalsCell;
        }

        private void Start()
        {
            UpdateOrderInLayer();
        }

        private void UpdateOrderInLayer()
        {
            Canvas[] canvases = GetComponentsInParent<Canvas>();
            if (canvases == null)
            {
                return;
            }

            // Puts the particles one sorting order above the highest parent canvas so they render
            // over the UI. For example, parent orders 0 and 5 give the renderer order 6.
            int parentCanvasOrder = canvases.Max(c => c.sortingOrder);
            CrystalsParticle.GetComponent<ParticleSystemRenderer>().sortingOrder = parentCanvasOrder + 1;
        }

        private void UpdateCrystalsCell()
        {
            // The text still holds the old value here, so it is read before the count tween starts
            // rewriting it. An unchanged value takes the outward (loss) branch.
            var isIncrease = int.Parse(amountText.text) < GameState.saveData.crystalsQuantity;
            UpdateText(true);
            PlayParticle(isIncrease);
        }

        private void UpdateText(bool showAnimation)
        {
            if (showAnimation)
            {
                ShowPunchEffect();
                int oldQuantity = int.Parse(amountText.text);
                // Tweens a local copy from the shown value to the saved value over 0.5 s and
                // writes each step to the text. SetUpdate(true) keeps the tween running on
                // unscaled time.
                DOTween.To(() => oldQuantity, x => oldQuantity = x, GameState.saveData.crystalsQuantity, 0.5f)
                    .OnUpdate(() => { amountText.text = $"{oldQuantity}"; }).SetUpdate(true);
            }
            else
            {
                amountText.text = $"{GameState.saveData.crystalsQuantity}";
            }
        }

        private void ShowPunchEffect()
        {
            // Completing a running punch first returns the text to its base scale, so punches
            // started back to back do not stack.
            if (lastTweener != null && lastTweener.active && lastTweener.IsPlaying())
            {
                lastTweener.Complete();
            }

            lastTweener = amountText.transform.DOPunchScale(punchScale, 0.7f, 10).SetUpdate(true);
        }

        private void PlayParticle(bool isIncrease)
        {
            if (isIncrease)
            {
                var mainModule = CrystalsParticle.main;
                mainModule.startSpeed = new ParticleSystem.MinMaxCurve(-2, -4);
                var shapeModule = CrystalsParticle.shape;
                shapeModule.radiusThickness = 0;
            }
            else
            {
                var mainModule = CrystalsParticle.main;
                mainModule.startSpeed = new ParticleSystem.MinMaxCurve(2, 4);
                var shapeModule = CrystalsParticle.shape;
                shapeModule.radiusThickness = 1;
            }
            CrystalsParticle.Play();
        }
    }
}
