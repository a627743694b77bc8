/*
 * Handles the player's melee attack, driven entirely by events on the Player_Master singleton. A
 * start-attack event locks the attack flag, speeds up the attack animation and schedules the swing
 * sound. A separate attack event applies damage and shows battle text, and an end event restores
 * the animation speed and releases the flag. Damage, crit chance and attack speed are cached in
 * the dynamic fields by RecountFeatures whenever player attributes change, and they stay 0 until
 * the first recount runs.
 */
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Attack : MonoBehaviour
    {
        /// <summary>
        /// Clips passed to SoundManager; one is picked at random for each swing.
        /// </summary>
        [SerializeField] protected AudioClip[] sounds;

        private const float baseDamage = 10f;
        /// <summary>
        /// Result of RecountFeatures: base damage after item and buff bonuses are applied.
        /// </summary>
        [HideInInspector] public float dynamicDamage;

        private const float critDamageMultiplier = 1.5f;
        private const float baseCritChance = 1f;
        /// <summary>
        /// Compared against a roll in [1, 2), so a value of 1 never crits and 1.5 crits about half
        /// the time.
        /// </summary>
        [HideInInspector] public float dynamicCritChance;

        private const float baseAttackSpeed = 1f;
        [HideInInspector] public float dynamicAttackSpeed;
        [HideInInspector] public float attackDistance = 1f;      // дистанция атаки
        /// <summary>
        /// Animator AttackSpeed parameter as read at Start; EndAttack restores it after each attack
        /// has scaled it.
        /// </summary>
        private float originAnimationSpeed;

        private Animator playerAnimator;
        private Player_Controller playerController;
        private GameObject attackedTarget;

        void OnEnable()
        {
            MasterSingleton<Player_Master>.Instance.EventStartAttackAnimation += StartAttackAnimation;
            MasterSingleton<Player_Master>.Instance.EventAttack += Attack;
            MasterSingleton<Player_Master>.Instance.EventEndAttack += EndAttack;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes += RecountFeatures;
        }

        void OnDisable()
        {
            // Returns early when the master instance no longer exists, so unsubscribing never
            // touches a missing master.
            if (MasterSingleton<Player_Master>.Instance == null)
            {
                return;
            }
            MasterSingleton<Player_Master>.Instance.EventStartAttackAnimation -= StartAttackAnimation;
            MasterSingleton<Player_Master>.Instance.EventAttack -= Attack;
            MasterSingleton<Player_Master>.Instance.EventEndAttack -= EndAttack;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes -= RecountFeatures;
        }

        void Start()
        {
            SetInitialReferences();
        }

        void SetInitialReferences()
        {
            this.playerAnimator = GetComponentInChildren<Animator>();
            if (this.playerAnimator != null)
            {
                // Cached so that each attack can scale this base value and EndAttack can return to
                // it.
                this.originAnimationSpeed = playerAnimator.GetFloat(AnimConstants.Knight.AttackSpeed);
            }
            this.playerController = GetComponent<Player_Controller>();
        }

        void StartAttackAnimation(GameObject target)
        {
            // Ignores the request while the Attack state is playing or the controller flag is
            // still set, so one swing cannot be restarted before EndAttack runs.
            if (playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Attack") ||
                playerController.attack)
            {
                return;
            }
            var animationSpeed = GetAnimationSpeedMultiplier();
            playerAnimator.SetFloat(AnimConstants.Knight.AttackSpeed, animationSpeed);
            // Setting this flag makes Player_Controller switch the animator to the Attack state
            // and also stops it from recomputing the state on its own.
            playerController.attack = true;
            // Stored so the later Attack event, raised mid-animation, knows which object to
            // damage.
            attackedTarget = target;
            StartCoroutine(PlaySound());
        }

        private float GetAnimationSpeedMultiplier()
        {
            // Example: attack speed 1.2 with origin speed 1 gives 1.2, so the animation plays 20%
            // faster.
            return this.dynamicAttackSpeed * this.originAnimationSpeed;
        }

        void Attack()
        {
            // The target may have been destroyed or disabled between the start of the animation
            // and the hit.
            if (attackedTarget == null || !attackedTarget.activeInHierarchy)
            {
                return;
            }
            // Looks on the object first, then up its parents, so hitting a child collider still
            // finds the damageable root.
            var destructableObject = attackedTarget.GetComponent<Trap_Master>();
            if (destructableObject == null)
                destructableObject = attackedTarget.GetComponentInParent<Trap_Master>();
            if (destructableObject == null)
            {
                return;
            }

            var critMultiplier = 1f;
            // Worked example: with dynamicCritChance 1.25, rolls in [1, 1.25) crit, which is
            // roughly a 25% chance.
            if (UnityEngine.Random.Range(1f, 2f) < dynamicCritChance)
            {
                critMultiplier = critDamageMultiplier;
            }

            // Rounds down: 13 × 1.5 = 19.5 becomes 19.
            int damage = Mathf.FloorToInt(dynamicDamage * critMultiplier);
            // Text spawns at a fixed offset from the player rather than at the target.
            Vector3 spawnPosition = MasterSingleton<Player_Master>.Instance.transform.position +
                                    new Vector3(2f, 1f, 0f);
            BattleText battleText = new BattleText
            {
                text = damage.ToString(),
                color = critMultiplier > 1f ? Color.red : Colors.orange,
                spawnPosition = spawnPosition
            };
            MasterSingleton<Player_Master>.Instance.CallEventShowBattleText(battleText);
            destructableObject.CallEventReduceDurability(damage);
        }

        void EndAttack()
        {
            // Restores the speed saved at Start and clears the flag, so StartAttackAnimation
            // accepts the next attack.
            playerAnimator.SetFloat(AnimConstants.Knight.AttackSpeed, originAnimationSpeed);
            playerController.attack = false;
        }

        void RecountFeatures()
        {
            // Each call fills one dynamic field through the out parameter, which Player_Attributes
            // computes from the base value, item bonus and buff type.
            MasterSingleton<Player_Master>.Instance.CallEventCalculatePlayerAttribute(
                out this.dynamicDamage, baseDamage, ItemFeatureTypes.AttackStrength,
                BuffTypes.Strength);
            MasterSingleton<Player_Master>.Instance.CallEventCalculatePlayerAttribute(
                out this.dynamicCritChance, baseCritChance, ItemFeatureTypes.Crit, BuffTypes.None);
            MasterSingleton<Player_Master>.Instance.CallEventCalculatePlayerAttribute(
                out this.dynamicAttackSpeed, baseAttackSpeed, ItemFeatureTypes.AttackSpeed,
                BuffTypes.None);
            // Refreshes the UI only after all three values are recomputed.
            MasterSingleton<Player_Master>.Instance.CallEventUpdateUI();
        }

        System.Collections.IEnumerator PlaySound()
        {
            // Delays the sound to match the point of impact in the animation. At multiplier 2 the
            // delay is 0.15 s instead of 0.3 s.
            yield return new WaitForSeconds(0.3f / GetAnimationSpeedMultiplier());
            Singleton<SoundManager>.Instance.PlaySingleRandom(sounds, 0);
        }

    }
}
