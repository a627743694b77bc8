/*
 * Shows the player's gold balance on a UI counter that may be hidden, and animates it when
 * Inventory_Master reports a change. Each change compares the displayed number with
 * GameState.saveData, punches the text, counts it to the new value and plays gold particles inward
 * for a gain or outward for a loss. If the text was fully transparent, it is revealed for the
 * count and hidden again two seconds after the count ends. If it was already visible, it stays as
 * it is.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace MelteVan
{
    public class GoldCell : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI amountText;

        [SerializeField]
        protected ParticleSystem goldParticle;
        private Tweener lastTweener;

        private readonly Vector3 punchScale = new Vector3(0.2f, 0.2f, 0.2f);

        private void OnEnable()
        {
            UpdateText(false);

            MasterSingleton<Inventory_Master>.Instance.EventGoldBalanceChanged += UpdateGoldCell;
        }

        private void OnDisable()
        {
            MasterSingleton<Inventory_Master>.Instance.EventGoldBalanceChanged -= UpdateGoldCell;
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

            int parentCanvasOrder = canvases.Max(c => c.sortingOrder);
            goldParticle.GetComponent<ParticleSystemRenderer>().sortingOrder = parentCanvasOrder + 1;
        }

        private void UpdateGoldCell()
        {
            // Read before the count tween rewrites the text. An unchanged value takes the outward
            // (loss) branch.
            var isIncrease = int.Parse(amountText.text) < GameState.saveData.goldQuantity;
            UpdateText(true);
            PlayParticle(isIncrease);
        }        
        
        private void UpdateText(bool showAnimation)
        {
            if (showAnimation)
            {
                ShowPunchEffect();
                // Keeps the alpha the text had before any reveal, so the later hide knows whether
                // this change is what made it visible.
                var prevGoldAlpha = ShowGoldObjects(amountText);
                int oldQuantity = int.Parse(amountText.text);
                DOTween.To(() => oldQuantity, x => oldQuantity = x, GameState.saveData.goldQuantity, 0.5f).OnUpdate(() =>
                {
                    amountText.text = $"{oldQuantity}";
                }).SetUpdate(true).OnComplete(() => { StartCoroutine(HideGoldObjects(amountText, prevGoldAlpha)); });
            }
            else
            {
                amountText.text = $"{GameState.saveData.goldQuantity}";
            }
        }

        /// <summary>
        /// Returns the text's alpha as it was before this call. Above zero, nothing changes. At
        /// zero, the color goes through GetChangedAlpha(1) and every child is activated. A second
        /// change that arrives while the first still shows the text reads a nonzero alpha, so only
        /// the first chain hides it.
        /// </summary>
        private float ShowGoldObjects(TextMeshProUGUI goldText)
        {
            var alpha = goldText.color.a;
            if (alpha > 0)
            {
                return alpha;
            }
            goldText.color = goldText.color.GetChangedAlpha(1);
            for (int i = 0; i < goldText.transform.childCount; i++)
            {
                goldText.transform.GetChild(i).gameObject.SetActive(true);
            }

            return alpha;
        }

        private IEnumerator HideGoldObjects(TextMeshProUGUI goldText, float prevAlpha)
        {
            // WaitForSeconds counts scaled time, unlike the tweens, which are set to unscaled
            // update.
            yield return new WaitForSeconds(2);
            if (prevAlpha > 0)
            {
                yield break;
            }

            for (int i = 0; i < goldText.transform.childCount; i++)
            {
                goldText.transform.GetChild(i).gameObject.SetActive(false);
            }

            goldText.color = goldText.color.GetChangedAlpha(0);
        }

        private void ShowPunchEffect()
        {
            if (lastTweener != null && lastTweener.active && lastTweener.IsPlaying())
            {
                lastTweener.Complete();
            }

            lastTweener = amountText.transform.DOPunchScale(punchScale, 0.7f, 10).SetUpdate(true);
        }

        private void PlayParticle(bool isIncrease)
        {
            // A negative start speed with radiusThickness 0 spawns particles on the shape's edge
            // moving toward its center. The else branch emits from the whole volume, moving
            // outward.
            if (isIncrease)
            {
                var mainModule = goldParticle.main;
                mainModule.startSpeed = new ParticleSystem.MinMaxCurve(-2, -4);
                var shapeModule = goldParticle.shape;
                shapeModule.radiusThickness = 0;
            }
            else
            {
                var mainModule = goldParticle.main;
                mainModule.startSpeed = new ParticleSystem.MinMaxCurve(2, 4);
                var shapeModule = goldParticle.shape;
                shapeModule.radiusThickness = 1;
            }
            goldParticle.Play();
        }
    }
}
