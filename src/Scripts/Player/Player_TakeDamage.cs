/*
 * Applies incoming damage raised through Player_Master's take-damage event. Hits are ignored while
 * the player is almost dead, after game over, or under a DamageProtection buff. Otherwise two
 * achievements are failed, health is lowered by the damage minus an item-based reduction, a random
 * hurt sound plays and a damage overlay fades out.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_TakeDamage : MonoBehaviour
    {
        // SERIALIZED FIELDS
        [SerializeField]
        protected AudioClip[] sounds;

        // PRIVATE VARIABLES AND PROPERTIES
        private const float damageScreenAlpha = 0.9f;
        private const float damageScreenFadeTime = 1f;

        // ITEM BONUSES
        private float damageReduction;

        // COMPONENT REFERENCES
        private Player_Controller playerController;
        private LevelGUIElementsRefs levelGUIElementsRefs;


        private void OnEnable()
        {
            // References are fetched before subscribing, so they are ready for the first hit that
            // is handled.
            SetInitialReferences();
            MasterSingleton<Player_Master>.Instance.EventTakeDamage += TakeDamage;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes += RecountFeatures;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Player_Master>.Instance == null)
                return;

            MasterSingleton<Player_Master>.Instance.EventTakeDamage -= TakeDamage;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes -= RecountFeatures;
        }

        private void SetInitialReferences()
        {
            playerController = GetComponent<Player_Controller>();
            levelGUIElementsRefs = SceneReferences.GetReference<LevelGUIElementsRefs>();
        }

        /// <summary>
        /// Takes damage and checks some conditions
        /// </summary>
        /// <param name="damageAmount"></param>
        private void TakeDamage(int damageAmount)
        {
            if (playerController.almostDead) return;
            if (MasterSingleton<GameManager_Master>.Instance.gameOver ||
				MasterSingleton<Player_Master>.Instance.Bonuses.Any(b => b.buffType == BuffTypes.DamageProtection)) return;
            
            // Achievements fail only for hits that get past every guard above.
            UpdateAchievements();

            // The reduction is the damage times (feature minus 1), rounded. 10 damage with a
            // feature of 1.3 removes 3 and deducts 7, while a feature of 1 deducts the full 10.
            float reduction = damageAmount * (damageReduction - 1);
            MasterSingleton<Player_Master>.Instance.CallEventHealthDeduction(damageAmount - Mathf.RoundToInt(reduction));

            PlaySound();

            ShowDamageOverlay();
        }

        private void UpdateAchievements()
        {
            MasterSingleton<Achievements_Master>.Instance.CallEventFailAchievement("Invulnerable");
            MasterSingleton<Achievements_Master>.Instance.CallEventFailAchievement("Invulnerable perfectionist");
        }

        private void ShowDamageOverlay()
        {
            levelGUIElementsRefs.damageScreen.gameObject.SetActive(true);
            // The overlay starts at 0.9 alpha and fades to 0 over one second. It is deactivated
            // when the fade completes.
            Colors.SetAlpha(levelGUIElementsRefs.damageScreen, damageScreenAlpha);
            levelGUIElementsRefs.damageScreen.DOFade(0, damageScreenFadeTime).OnComplete(() => 
            {
                levelGUIElementsRefs.damageScreen.gameObject.SetActive(false);
            });
        }

        private void RecountFeatures()
        {
            // Cached on each attribute update and read later by TakeDamage.
            damageReduction = MasterSingleton<Player_Master>.Instance.CallEventGetItemFeatureValue(ItemFeatureTypes.DamageReduction);
        }

        /// <summary>
        /// Plays random sound from defined sounds
        /// </summary>
        private void PlaySound()
        {
            Singleton<SoundManager>.Instance.PlaySingleRandom(sounds, 0);
        }
    }
}
