/*
 * Runs the dragon's attack cycle from Dragon_Master events. A start-attack request sets the
 * Animator's attack flag only if two seconds have passed since the last one; otherwise it raises
 * the end-attack event at once, so movement controllers clear their in-attack state. The attack
 * event breathes fire, halts movement for one second and, when the player is within eight units,
 * applies distance-scaled damage after damageDelay. End-attack clears the Animator flag.
 */
using UnityEngine;
using System.Collections;

namespace MelteVan
{
    /// <summary>
    /// Attack signals control
    /// </summary>
    [RequireComponent(typeof(Dragon_Master))]
    [DisallowMultipleComponent]
    public class Dragon_Attack : MonoBehaviour
    {
        /// <summary>
        /// Shared range limit: Dragon_Flame also uses it to decide whether to aim the flame at the
        /// player.
        /// </summary>
        public const float maxAttackDistance = 8f;
        public float damageDelay = .1f;

        private int attackPower;
        private int currentAttackPower;                                         
        private const float attackSpeed = 2f;
        private const float dragonAfterAttackDelay = 1f;
        private float lastAttackTime;
        Animator dragonAnimator;

        void OnEnable()
        {
            MasterSingleton<Dragon_Master>.Instance.EventStartAttackAnimation += StartAttackAnimation;
            MasterSingleton<Dragon_Master>.Instance.EventAttack += Attack;
            MasterSingleton<Dragon_Master>.Instance.EventEndAttack += EndAttack;
        }

        void OnDisable()
        {
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.EventStartAttackAnimation -= StartAttackAnimation;
            MasterSingleton<Dragon_Master>.Instance.EventAttack -= Attack;
            MasterSingleton<Dragon_Master>.Instance.EventEndAttack -= EndAttack;
        }

        void Start ()
        {
            SetInitialReferences();
        }

        void SetInitialReferences()
        {
            attackPower = Settings.difficultySettings.Characters.initialDragonAttackPower;
            dragonAnimator = GetComponentInChildren<Animator>();
        }

        void ReCalculateDamage()
        {
            int distance = Mathf.FloorToInt(transform.position.x);
            // Damage grows with the dragon's x position: with x 100, DiffIncreaseDistance 50 and
            // damageIncreaseProc 10, increaseProc is 1 + 2 * 10 / 100 = 1.2, so attack power 10
            // becomes 12.
            float increaseProc = 1f + distance / Settings.difficultySettings.DiffIncreaseDistance *  Settings.difficultySettings.Main.damageIncreaseProc / 100f;
            currentAttackPower = Mathf.FloorToInt(attackPower * increaseProc);
        }

        void StartAttackAnimation()
        {
            if (MasterSingleton<GameManager_Master>.Instance.gameOver) return;

            // A lastAttackTime of zero means no attack has happened yet, so the first request
            // passes even within two seconds of scene start.
            if (Time.time > lastAttackTime + attackSpeed || lastAttackTime == 0)
            {
                dragonAnimator.SetBool(AnimConstants.Dragon.Attack, true);
                lastAttackTime = Time.time;
            }
            else
                MasterSingleton<Dragon_Master>.Instance.CallEventEndAttack();
        }

        void Attack()
        {

            MasterSingleton<Dragon_Master>.Instance.CallEventBreatheFire();
            MasterSingleton<Dragon_Master>.Instance.CallEventStopMove();
            StartCoroutine(StartMove());

            // Fire and the movement pause happen regardless of range; only the damage is skipped
            // when the player is too far.
            if (MasterSingleton<Dragon_Master>.Instance.DistanceToPlayer > maxAttackDistance) return;
            
            StartCoroutine(DoDamage());
        }

        IEnumerator StartMove()
        {
            yield return new WaitForSeconds(dragonAfterAttackDelay);
            MasterSingleton<Dragon_Master>.Instance.CallEventStartMove();
        }

        IEnumerator DoDamage()
        {
            yield return new WaitForSeconds(damageDelay);
            ReCalculateDamage();
            MasterSingleton<Player_Master>.Instance.CallEventTakeDamage(currentAttackPower);
            MasterSingleton<Dragon_Master>.Instance.CallEventPlayerAttacked();
        }

        void EndAttack()
        {
            dragonAnimator.SetBool(AnimConstants.Dragon.Attack, false);
        }
    }
}
