/*
 * Stuns the player on Player_Master's stun event and lifts the stun after a duration shortened by
 * item features. An active Insight buff is first cashed in for healing and protection buffs. An
 * active StunProtection buff or a successful ignore roll then cancels the stun. Item feature
 * values are cached on each player attribute update, so they reflect the last such update.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Stun : MonoBehaviour
    {
        public ParticleSystem stunParticle;

        // COMPONENT REFERENCES
        private Animator animator;
        private Player_Controller playerController;

        // ITEM BONUSES
        private float ignoreStunChance;
        private float stunDurationReduction;
        private float stunDuration;
        private float additionalPotionStrength;


        private void OnEnable()
        {
            CheckAsserts();
            MasterSingleton<Player_Master>.Instance.EventStun += BeginStun;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes += RecountFeatures;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Player_Master>.Instance == null)
                return;

            MasterSingleton<Player_Master>.Instance.EventStun -= BeginStun;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes -= RecountFeatures;
        }

        private void CheckAsserts()
        {
        }

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            animator = GetComponentInChildren<Animator>();
            playerController = GetComponent<Player_Controller>();
        }

        /// <summary>
        /// Stuns player for as much seconds as duration determines
        /// </summary>
        private void BeginStun(float duration)
        {
            // Stored for WaitStunEnd, which reads it when the coroutine starts.
            stunDuration = duration;

            PlayerBuff insightBuff = MasterSingleton<Player_Master>.Instance.Bonuses.FirstOrDefault(b => b.buffType == BuffTypes.Insight);

            // Insight is handled before the protection and chance checks, so its healing and buffs
            // are requested even when the stun is then avoided.
            if (insightBuff != null)
            {
                ApplyInsight(insightBuff);
            }

            if (MasterSingleton<Player_Master>.Instance.Bonuses.Any(b => b.buffType == BuffTypes.StunProtection)) return;

            // The roll is uniform between 1 and 2. A feature value of 1.25 skips about a quarter
            // of stuns, and a value of 1 or less skips none.
            if (Random.Range(1f, 2f) < ignoreStunChance) return;

            animator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Stun);
            playerController.stunned = true;
            // Horizontal velocity is zeroed as the stun begins.
            playerController.velocity.x = 0f;
            stunParticle.Play();
            MasterSingleton<Player_Master>.Instance.CallEventPlayerStunned();
            StartCoroutine(WaitStunEnd());
        }

        private void ApplyInsight(PlayerBuff insight)
        {
            BattleText battleText = new BattleText();
            battleText.text = "test";

            // Healing is the Insight value times the cached potion strength feature, rounded, so
            // 20 times 1.5 gives 30.
            var healthFromPotion = Mathf.RoundToInt(insight.value * additionalPotionStrength);
            MasterSingleton<Player_Master>.Instance.CallEventHealthIncrease(healthFromPotion);
            MasterSingleton<Player_Master>.Instance.CallEventShowBattleText(battleText);

            var stunBlockBuff = new PlayerBuff(BuffTypes.StunProtection, insight.duration);
            var damageProtectionBuff = new PlayerBuff(BuffTypes.DamageProtection, insight.duration);
            
            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(stunBlockBuff);
            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(damageProtectionBuff);

            // The speed bonus is a percentage of the current speed, so speed 8 with a value2 of 25
            // gives 2.
            var speedBonusBuff = new PlayerBuff(BuffTypes.Speed, insight.duration)
            {
                value2 = MasterSingleton<Player_Master>.Instance.Speed * insight.value2 / 100f,
            };
            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(speedBonusBuff);
        }

        /// <summary>
        /// Waits the end of player stun
        /// </summary>
        private IEnumerator WaitStunEnd()
        {
            // Waits stunDuration times (2 minus the reduction feature). A 2-second stun with a
            // feature of 1.2 lasts 1.6 seconds, and a feature of 1 keeps it at 2.
            float reduction = stunDuration * (stunDurationReduction - 1);
            yield return new WaitForSeconds(stunDuration - reduction);
            playerController.stunned = false;
            stunParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        private void RecountFeatures()
        {
            ignoreStunChance = MasterSingleton<Player_Master>.Instance.CallEventGetItemFeatureValue(ItemFeatureTypes.IgnoreStun);
            stunDurationReduction = MasterSingleton<Player_Master>.Instance.CallEventGetItemFeatureValue(ItemFeatureTypes.StunDuration);
            additionalPotionStrength = MasterSingleton<Player_Master>.Instance.CallEventGetItemFeatureValue(ItemFeatureTypes.PotionStrength);
        }
    }
}
