/*
 * Refreshes the level's health text and health bar whenever Player_Master raises the update-UI
 * event, using Player_Health's current and maximum values.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// This class arranges UI information changes on level
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Player_Health))]
    [RequireComponent(typeof(Player_Attack))]
    public class Player_UpdateUI : MonoBehaviour
    {
        // COMPONENT REFERENCES
        private Player_Health playerHealth;

        // REFERENCES
        private LevelGUIElementsRefs levelGUIElementsRefs;

        private void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<Player_Master>.Instance.EventUpdateUI += UpdateUI;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Player_Master>.Instance == null)
                return;
            MasterSingleton<Player_Master>.Instance.EventUpdateUI -= UpdateUI;
        }

        private void SetInitialReferences()
        {
            playerHealth = GetComponent<Player_Health>();
            levelGUIElementsRefs = SceneReferences.GetReference<LevelGUIElementsRefs>();
        }

        /// <summary>
        /// Updates level UI
        /// </summary>
        private void UpdateUI()
        {
            // Once the game is over, the UI is left unchanged.
            if (MasterSingleton<GameManager_Master>.Instance.gameOver) return;

            int currentHealth = playerHealth.currentHealth;
            int maxHealth = playerHealth.maxHealth;

            levelGUIElementsRefs.healthBarText.text = currentHealth + "/" + maxHealth;

            // The text is written before this guard, so a zero maximum still shows in the text
            // while the division for the bar is skipped.
            if (maxHealth <= 0) return;

            float progress = (float)currentHealth / maxHealth;
            // Tweens the fill over half a second, so 30 of 120 gives 0.25. SetUpdate(true) lets
            // the tween run independent of time scale, for example during a pause.
            levelGUIElementsRefs.healthProgressBar.DOFillAmount(progress, 0.5f).SetEase(Ease.InSine).SetUpdate(true);
        }
    }
}
