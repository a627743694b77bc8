/*
 * Keeps the crystal balance in the save data in step with increase and deduct requests raised by
 * the inventory master. Each request changes GameState.saveData.crystalsQuantity directly, plays
 * the crystal sound, and then raises the balance-changed event so other listeners can redraw. Only
 * increases also post a floating battle text through the player master, and only while a player
 * exists and Time.timeScale is above zero. Subscriptions follow the component's enabled state.
 */
using DG.Tweening;
using System.Linq;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// This script updates crystals balance
    /// </summary>
    public class Inventory_Crystals : MonoBehaviour
    {
        [SerializeField] protected AudioClip crystalSound = null;

        private readonly Vector3 punchScale = new Vector3(0.2f, 0.2f, 0.2f);

        public TextMeshProUGUI[] crystalText { get; set; }
        public ParticleSystem[] crystalParticles { get; set; }

        private Tweener lastTweener;

        #region References
        private ResourceShopWindowRefs resourceShopWindowRefs;
        private ResourceBarRefs resourceBarRefs;
        private ResurrectionWindowRefs resurrectionWindowRefs;

        #endregion

        #region Function Calls

        private void Awake()
        {
            // Resolved in Awake, before OnEnable subscribes to any events.
            resourceShopWindowRefs = SceneReferences.GetReference<ResourceShopWindowRefs>();
            resourceBarRefs = SceneReferences.GetReference<ResourceBarRefs>();
            resurrectionWindowRefs = SceneReferences.GetReference<ResurrectionWindowRefs>();
        }

        private void OnEnable()
        {
            // Assumes the inventory master already exists when this component is enabled; unlike
            // OnDisable, there is no null check here.
            MasterSingleton<Inventory_Master>.Instance.EventIncreaseCrystals += IncreaseCrystals;
            MasterSingleton<Inventory_Master>.Instance.EventDeductCrystals += DeductCrystals;
        }

        private void OnDisable()
        {
            // Unsubscribing is skipped when no master instance is present.
            if (MasterSingleton<Inventory_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Inventory_Master>.Instance.EventIncreaseCrystals -= IncreaseCrystals;
            MasterSingleton<Inventory_Master>.Instance.EventDeductCrystals -= DeductCrystals;
        }

        #endregion

        /// <summary>
        /// Increases the value of crystals
        /// </summary>
        private void IncreaseCrystals(int value)
        {
            // The value is added as given, with no bonus applied, and the battle text shows that
            // same value.
            GameState.saveData.crystalsQuantity += value;
            ShowBattleText(value);
            Singleton<SoundManager>.Instance.PlaySingle(crystalSound, -40);
            // Raised last so that listeners read the already updated balance.
            MasterSingleton<Inventory_Master>.Instance.CallEventCrystalsBalanceChanged();
        }

        /// <summary>
        /// Deducts the value of crystals
        /// </summary>
        private void DeductCrystals(int value)
        {
            // The subtraction is not clamped, so a deduction larger than the balance leaves a
            // negative quantity.
            GameState.saveData.crystalsQuantity -= value;
            Singleton<SoundManager>.Instance.PlaySingle(crystalSound, -40);
            MasterSingleton<Inventory_Master>.Instance.CallEventCrystalsBalanceChanged();
        }

        private void ShowBattleText(int value)
        {
            // The battle text needs a player to display on and is suppressed while Time.timeScale
            // is 0.
            if (MasterSingleton<Player_Master>.Instance != null && Time.timeScale > 0)
            {
                // The number is followed by a TextMeshPro sprite tag, so a value of 5 becomes
                // "5<sprite=2>".
                string text = string.Format("{0}{1}", value, "<sprite=2>");

                BattleText battleText = new BattleText
                {
                    text = text,
                    color = Color.yellow
                };

                MasterSingleton<Player_Master>.Instance.CallEventShowBattleText(battleText);
            }
        }

        private void UpdateUI(bool isIncrease)
        {
            if (crystalText == null)
            {
                return;
            }

            ShowCrystalsParticle(0f, isIncrease);
            Singleton<SoundManager>.Instance.PlaySingle(crystalSound, -40);

            //Get first visible text
            TextMeshProUGUI firstVisibleCrystalText = crystalText.FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy);

            //Update other invisible texts
            UpdateCrystalTexts(firstVisibleCrystalText);

            if (firstVisibleCrystalText == null)
            {
                return;
            }

            //Show punch effect
            ShowPunchEffect(firstVisibleCrystalText);

            int oldQuantity = int.Parse(firstVisibleCrystalText.text);
            DOTween.To(() => oldQuantity, x => oldQuantity = x, GameState.saveData.crystalsQuantity, 0.5f)
                .OnUpdate(() => firstVisibleCrystalText.text = oldQuantity.ToString())
                .SetUpdate(true);
        }

        private void UpdateCrystalTexts(Object excludeText)
        {
            if (crystalText == null)
            {
                return;
            }

            foreach (var text in crystalText)
            {
                if (text != null && text != excludeText)
                {
                    text.text = GameState.saveData.crystalsQuantity.ToString();
                }
            }
        }

        private void ShowCrystalsParticle(float duration, bool isIncrease)
        {
            var particle = crystalParticles.OrderByDescending(p => p.GetComponent<Renderer>().sortingOrder).FirstOrDefault(t => t.gameObject.activeInHierarchy);

            if (particle == null)
            {
                return;
            }

            if (isIncrease)
            {
                var main = particle.main;
                main.startSpeed = new ParticleSystem.MinMaxCurve(-2f, -4f);

                var shape = particle.shape;
                shape.radiusThickness = 0f;
            }
            else
            {
                var main = particle.main;
                main.startSpeed = new ParticleSystem.MinMaxCurve(2f, 4f);

                var shape = particle.shape;
                shape.radiusThickness = 1f;
            }

            var mainModule = particle.main;

            if (duration > 0)
            {
                mainModule.duration = duration;
            }

            particle.Play();
        }

        private void ShowPunchEffect(TextMeshProUGUI crystalsText)
        {
            if (lastTweener != null && lastTweener.IsPlaying())
            {
                lastTweener.Complete();
            }

            lastTweener = crystalsText.transform.DOPunchScale(punchScale, 0.7f, 10, 1).SetUpdate(true);
        }
    }
}
