/*
 * Keeps the player's current and maximum health and changes them on the master's deduction,
 * increase and attribute-update events. After each real change it shows a red or green battle text
 * with the amount actually applied and raises the UI update event. Maximum health is the base plus
 * the inventory's bonus health, scaled by the active scroll's percentage bonus. Current health
 * starts at -1, so the first recount fills it to the maximum. Reaching zero only sets the master's
 * almost-dead flag; the die event is not raised here.
 */
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Health : MonoBehaviour 
    {

        [HideInInspector]
        public int maxHealth;
        [HideInInspector]
        public int baseMaxHealth = 100;
        /// <summary>
        /// -1 means not yet set; RecountMaxHealth replaces it with the full maximum on its first
        /// call.
        /// </summary>
        [HideInInspector]
        public int currentHealth = -1;
        private InfoPanelRefs infoPanel;

        #region Events
        private void OnEnable()
        {
            SetInitialReferences();

            MasterSingleton<Player_Master>.Instance.EventHealthDeduction += DeductHealth;
            MasterSingleton<Player_Master>.Instance.EventHealthIncrease += IncreaseHealth;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes += RecountMaxHealth;
        }

        private void OnDisable()
        {
            if(MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.EventHealthDeduction -= DeductHealth;
            MasterSingleton<Player_Master>.Instance.EventHealthIncrease -= IncreaseHealth;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes -= RecountMaxHealth;
        }
        #endregion Events

        private void SetInitialReferences()
        {
            infoPanel = SceneReferences.GetReference<InfoPanelRefs>();
        }

        private void DeductHealth(int amount)
        {
            // God mode, game over and a zero amount all leave health untouched and show no text.
            if(Settings.gameSettings.godMode) return;
            if(MasterSingleton<GameManager_Master>.Instance.gameOver) return;
            if(amount == 0) return;

            int lastHealth = currentHealth;
            currentHealth -= amount;
            // Health is clamped at zero, so the text shows the health actually lost: with 30 left
            // and a 50 hit, it reads "- 30".
            if(currentHealth <= 0)
            {
                currentHealth = 0;
            }

            BattleText battleText = new BattleText
            {
                text  = "- " + (lastHealth - currentHealth),
                color = Color.red,
                inlineSpriteIndex = 0
            };
            MasterSingleton<Player_Master>.Instance.CallEventShowBattleText(battleText);
            UpdateHealthUI();

            // This only marks the player almost dead through the master; Player_Input then ignores
            // all input.
            if(currentHealth <= 0)
            {
                MasterSingleton<Player_Master>.Instance.AlmostDead = true;
            }
        }

        private void IncreaseHealth(int amount)
        {
            if(amount == 0) return;

            // The maximum is recounted first so the clamp below uses current bonuses. If health is
            // still the -1 sentinel, this also fills it to the maximum before the amount is added.
            RecountMaxHealth();

            int lastHealth = currentHealth;
            currentHealth += amount;
            if(currentHealth > maxHealth)
            {
                currentHealth = maxHealth;
            }
            // Only the amount actually gained is shown. A heal at full health gives zero and shows
            // no text, but the UI update still fires.
            int totalAmount = currentHealth - lastHealth;

            if(totalAmount > 0)
            {
                BattleText battleText = new BattleText
                {
                    text = "+ " + totalAmount,
                    color = Color.green,
                    inlineSpriteIndex = 0
                };
                MasterSingleton<Player_Master>.Instance.CallEventShowBattleText(battleText);
            }

            UpdateHealthUI();
        }

        private void RecountMaxHealth()
        {
            int baseHealth = baseMaxHealth + MasterSingleton<Inventory_Master>.Instance.BonusHealth;

            int skillBonus = 0;
            if(infoPanel != null)
            {
                // Without an info panel the scroll bonus stays 0 and the maximum is just the base
                // plus the inventory bonus.
                skillBonus = infoPanel.activeScroll.CallEventGetScrollHealthValue();
            }
            // This is integer percentage scaling that truncates: base 100 plus 20 bonus health
            // with a 15 scroll bonus gives 115 * 120 / 100 = 138.
            baseHealth = (100 + skillBonus) * baseHealth / 100;

            if(currentHealth == -1)
            {
                currentHealth = baseHealth;
                maxHealth = baseHealth;
                UpdateHealthUI();
                return;
            }

            // If the maximum is unchanged, current health is kept as is and no UI update is
            // raised.
            if( baseHealth == maxHealth)
            {
                return;
            }

            int deltaMaxHealth = baseHealth - maxHealth;
            maxHealth = baseHealth;
            MaxHealthChanged(deltaMaxHealth);
        }

        private void UpdateHealthUI()
        {
            MasterSingleton<Player_Master>.Instance.CallEventUpdateUI();
        }

        /// <summary>
        /// A raised maximum raises current health by the same delta, so 80/100 becomes 100/120. A
        /// lowered maximum only clamps, so 110/120 becomes 100/100 while 80/120 stays 80/100.
        /// </summary>
        private void MaxHealthChanged(int delta)
        {
            if(delta > 0)
            {
                currentHealth += delta;
            }
            if(currentHealth > maxHealth)
            {
                currentHealth = maxHealth;
            }
            UpdateHealthUI();
        }
	}
}
