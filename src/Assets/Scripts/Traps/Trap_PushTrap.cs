/*
 * Launches the player on entry by setting their velocity to jumpVector and their jump flags, then
 * plays the trigger animation and particles. Backward and Up pushes also stun the player until the
 * jump ends, and the neighbours in nearlyTraps are disabled briefly. Unless Trap_Collision fires
 * once, the trap resets and accepts another push 1.5 s later.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
    public class Trap_PushTrap : MonoBehaviour
    {
        public enum PushDirection
        {
            Backward = 0,
            Forward = 1,
            Up = 2
        }

        /// <summary>
        /// Hashed once so that SetInteger avoids a string lookup. The trap sets 1 on trigger and 2
        /// on reset.
        /// </summary>
        private static readonly int AnimatorStateTrapType = Animator.StringToHash("State");

        // Public
        public Vector2 jumpVector;

        public PushDirection pushDirection;
        public Trap_PushTrap[] nearlyTraps;
        public SpriteRenderer topSprite;

        // Components references
        private Trap_Master trapMaster;

        private Player_Controller playerController;

        private Animator animator;
        private ParticleSystem trapParticle;
        private Trap_Collision trapCollision;

        // Vars references
        private bool isReady = true;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            ResetTrap();
            trapMaster.EventEnterTrap += TrapTriggered;
        }

        private void OnDisable()
        {
            trapMaster.EventEnterTrap -= TrapTriggered;
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();
            trapCollision = GetComponent<Trap_Collision>();
            trapParticle = GetComponentInChildren<ParticleSystem>();

            playerController = MasterSingleton<Player_Master>.Instance.GetComponent<Player_Controller>();
            animator = GetComponent<Animator>();
        }

        private void TrapTriggered(GameObject collisionObject)
        {
            if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
                return;

            // isReady is cleared on trigger and set again by ReactivateTrapAfterDelay or OnEnable,
            // so entries during the cooldown are ignored.
            if (!isReady)
                return;

            isReady = false;
            // Disabling a neighbour runs its OnDisable, which unsubscribes its TrapTriggered, so
            // it ignores entries for 0.1 s. Re-enabling runs its OnEnable, which calls ResetTrap
            // and makes it ready again.
            EnableDisableNearlyTraps(false);

            playerController.velocity = jumpVector;
            playerController.playerInJump = true;
            playerController.springEffect = true;
            playerController.stopped = false;

            if (animator != null)
                animator.SetInteger(AnimatorStateTrapType, 1);

            // Particles need a visible top sprite. Once ReactivateTrapAfterDelay hides it, later
            // pushes skip the particles until OnEnable shows the sprite again.
            if (trapParticle != null && topSprite != null && topSprite.gameObject.activeInHierarchy)
                StartCoroutine(PlayParticles());

            if (pushDirection == PushDirection.Backward || pushDirection == PushDirection.Up)
            {
                playerController.stunned = true;
                StartCoroutine(RemoveStun());
            }

            if (!trapCollision.fireOnce)
                StartCoroutine(ReactivateTrapAfterDelay());
        }

        private void EnableDisableNearlyTraps(bool isEnabled)
        {
            if (nearlyTraps == null)
                return;

            foreach (var nearlyTrap in nearlyTraps)
            {
                nearlyTrap.enabled = isEnabled;
            }

            // Only the disabling call schedules the re-enable, so the true call made from
            // EnableNearlyTraps does not loop.
            if (!isEnabled)
                StartCoroutine(EnableNearlyTraps());
        }

        #region COROUTINES

        private IEnumerator PlayParticles()
        {
            yield return new WaitForSeconds(0.2f);
            trapParticle.Play();
        }

        private IEnumerator EnableNearlyTraps()
        {
            yield return new WaitForSeconds(0.1f);
            EnableDisableNearlyTraps(true);
        }

        private IEnumerator RemoveStun()
        {
            yield return new WaitUntil(() => !playerController.playerInJump);
            playerController.stunned = false;
        }

        private IEnumerator ReactivateTrapAfterDelay()
        {
            // Timeline after a push: a 1 s wait, then the top sprite hides and state 2 is set,
            // then 0.5 s more before isReady returns.
            yield return new WaitForSeconds(1f);

            if (topSprite != null)
                topSprite.gameObject.SetActive(false);
            if (animator != null)
                animator.SetInteger(AnimatorStateTrapType, 2);
            yield return new WaitForSeconds(0.5f);

            isReady = true;
        }

        #endregion

        private void ResetTrap()
        {
            if (topSprite != null)
                topSprite.gameObject.SetActive(true);

            if (animator != null)
                animator.SetInteger(AnimatorStateTrapType, 2);
            isReady = true;
        }
    }
}
