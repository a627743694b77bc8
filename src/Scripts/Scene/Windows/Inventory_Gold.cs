/*
 * Applies gold pickups and spending to the saved gold balance in response to inventory master
 * events. When the scene provides info panel references, a pickup is first scaled by the luck
 * value of the active scroll. That scaled amount is what gets saved, shown as battle text, and
 * counted toward achievements and the level's gold tally, while score is computed from the
 * unscaled value. Both paths play the gold sound and end by raising the balance-changed event.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// This script update playerInventory Gold
    /// </summary>
    public class Inventory_Gold : MonoBehaviour
    {
        [SerializeField] protected AudioClip goldSound = null;

        private readonly Vector3 punchScale = new Vector3(0.2f, 0.2f, 0.2f);
        /// <summary>
        /// Score awarded per unit of raw gold picked up.
        /// </summary>
        private const float scoreMultiplier = 1.5f;

        private TextMeshProUGUI[] goldTexts { get; set; }
        private ParticleSystem[] goldParticles { get; set; }

        private Tweener lastTweener;

        #region References
        private ResourceShopWindowRefs resourceShopWindowRefs;
        private ResourceBarRefs resourceBarRefs;
        private InfoPanelRefs infoPanelRefs;

        #endregion

        #region Function Calls

        private void Awake()
        {
            resourceShopWindowRefs = SceneReferences.GetReference<ResourceShopWindowRefs>();
            resourceBarRefs = SceneReferences.GetReference<ResourceBarRefs>();
            infoPanelRefs = SceneReferences.GetReference<InfoPanelRefs>();
        }

        private void OnEnable()
        {
            MasterSingleton<Inventory_Master>.Instance.EventIncreaseGold += IncreaseGold;
            MasterSingleton<Inventory_Master>.Instance.EventDeductGold += DeductGold;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Inventory_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Inventory_Master>.Instance.EventIncreaseGold -= IncreaseGold;
            MasterSingleton<Inventory_Master>.Instance.EventDeductGold -= DeductGold;
        }

        #endregion

        /// <summary>
        /// Increases the value of gold
        /// </summary>
        private void IncreaseGold(int value)
        {
            int goldAmount = GetGoldAmount(value);

            GameState.saveData.goldQuantity += goldAmount;
            ShowBattleText(goldAmount);
            Singleton<SoundManager>.Instance.PlaySingle(goldSound, -40);

            // Level and achievement events are raised only when InfoPanelRefs was found in Awake;
            // otherwise only the balance changes.
            if (infoPanelRefs != null)
            {
                MasterSingleton<LevelManager_Master>.Instance.CallEventGoldPickedUp(goldAmount);
                // Score uses the raw value, not the luck-scaled one: a raw value of 7 gives
                // FloorToInt(10.5) = 10 points.
                MasterSingleton<LevelManager_Master>.Instance.CallEventIncreaseScore(Mathf.FloorToInt(value * scoreMultiplier));

                MasterSingleton<Achievements_Master>.Instance.CallEventIncrementAchievement("Gold bag", goldAmount);
                MasterSingleton<Achievements_Master>.Instance.CallEventIncrementAchievement("Golden fever", goldAmount);
            }

            MasterSingleton<Inventory_Master>.Instance.CallEventGoldBalanceChanged();
        }

        private int GetGoldAmount(int originValue)
        {
            // Without info panel references, no scroll is consulted and the amount is returned
            // unchanged.
            if (infoPanelRefs == null)
            {
                return originValue;
            }

            float scrollLuckValue = infoPanelRefs.activeScroll.CallEventGetScrollLuckValue();

            // The luck value acts as a percentage bonus, and the cast truncates. For example, 50
            // gold with luck 20 gives 120 * 50 / 100 = 60, while 7 gold with luck 10 gives 7.7,
            // which is saved as 7.
            return (int)((100f + scrollLuckValue) * originValue / 100f);
        }

        private void ShowBattleText(int value)
        {
            // There is no time scale check here; the text is shown whenever a player master
            // exists.
            if (MasterSingleton<Player_Master>.Instance != null)
            {
                string text = string.Format("{0}{1}", value, "<sprite=1>");

                BattleText battleText = new BattleText
                {
                    text = text,
                    color = Color.yellow
                };

                MasterSingleton<Player_Master>.Instance.CallEventShowBattleText(battleText);
            }
        }

        /// <summary>
        /// Deducts the value of gold
        /// </summary>
        private void DeductGold(int value)
        {
            // Deductions bypass luck scaling and are not clamped at zero.
            GameState.saveData.goldQuantity -= value;
            Singleton<SoundManager>.Instance.PlaySingle(goldSound, -40);
            MasterSingleton<Inventory_Master>.Instance.CallEventGoldBalanceChanged();
        }
    }
}
