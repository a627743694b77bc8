/*
 * Shows the player's maximum health and current damage in the inventory window bar. References to
 * the text fields and to the player's health and attack components are gathered on every enable.
 * The refresh is hooked to the player master's UI update event, and Start fills the texts once so
 * they are correct before any event fires.
 */
using UnityEngine;
using TMPro;

namespace MelteVan
{
    /// <summary>
    /// This script update the inventory window bar (health,damage)
    /// </summary>
    public class Inventory_Bar : MonoBehaviour
    {

        private InventoryBarRefs inventoryBarRefs;

        private Player_Health playerHealth;
        private Player_Attack playerAttack;

        private void OnEnable()
        {
            // Looked up again on each enable, so the components come from whichever player master
            // instance exists at that moment.
            SetInitialReferences();

            if (MasterSingleton<Player_Master>.Instance != null)
            {
                MasterSingleton<Player_Master>.Instance.EventUpdateUI += UpdateBarUI;
            }
        }

        private void OnDisable()
        {
            if (MasterSingleton<Player_Master>.Instance != null)
            {
                MasterSingleton<Player_Master>.Instance.EventUpdateUI -= UpdateBarUI;
            }
        }

        private void Start()
        {
            // First fill; after this, only EventUpdateUI triggers a refresh.
            UpdateBarUI();
        }

        /// <summary>
        /// Set scripts references
        /// </summary>
        private void SetInitialReferences()
        {
            inventoryBarRefs = SceneReferences.GetReference<InventoryWindowRefs>().inventoryBar;

            if (MasterSingleton<Player_Master>.Instance != null)
            {
                playerHealth = MasterSingleton<Player_Master>.Instance.GetComponent<Player_Health>();
                playerAttack = MasterSingleton<Player_Master>.Instance.GetComponent<Player_Attack>();
            }
        }

        /// <summary>
        /// Update UI texts
        /// </summary>
        private void UpdateBarUI()
        {
            // Nothing is written when no player master exists, and each text is also skipped on
            // its own when its reference is missing.
            if (MasterSingleton<Player_Master>.Instance == null)
            {
                return;
            }

            if (inventoryBarRefs.healthText != null)
            {
                inventoryBarRefs.healthText.text = playerHealth.maxHealth.ToString();
            }

            if (inventoryBarRefs.damageText != null)
            {
                // Damage is shown truncated to a whole number, so a dynamicDamage of 12.7 appears
                // as "12".
                inventoryBarRefs.damageText.text = Mathf.FloorToInt(playerAttack.dynamicDamage).ToString();
            }
        }
    }
}
