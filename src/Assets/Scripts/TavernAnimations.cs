/*
 * Plays one child animator's "Play" state at a time in a self-rescheduling coroutine. Each wait is
 * animationInterval plus a random offset within ±intervalSpread. After the wait it picks a random
 * animator other than the last one when there is more than one and gives it a random speed. The
 * animator is only restarted if it has finished its previous run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class TavernAnimations : MonoBehaviour
    {
        [SerializeField] protected float animationInterval;
        [SerializeField] protected float intervalSpread;
        
        Animator[] animators;
        Animator lastAnimation;

        void Awake()
        {
            animators = GetComponentsInChildren<Animator>();
        }

        void Start()
        {
            StartCoroutine(PlayAnimationAfterDelay());
        }

        IEnumerator PlayAnimationAfterDelay()
        {
            // For example an interval of 5 with spread 2 waits between 3 and 7 seconds.
            float delay = animationInterval + Random.Range(-intervalSpread, intervalSpread);
            yield return new WaitForSeconds(delay);
            // Excluding the last animator prevents the same one being picked twice in a row. With
            // a single animator it is reused, and with none the loop ends.
            var anims = animators.Length > 1 ? animators.Where(a => a != lastAnimation).ToArray() : animators;
            if (anims.Length == 0)
            {
                yield break;
            }
            lastAnimation = anims[Random.Range(0, anims.Length)];
            // The speed is changed even when the animator is still busy and Play is skipped.
            lastAnimation.speed = Random.Range(0.4f, 1f);
            if (IsAnimatorIdle(lastAnimation))
            {
                // Layer -1 plays the state on all layers, starting from normalized time 0.
                lastAnimation.Play("Play", -1, 0);
            }
            // The loop ends once the component is disabled at the moment of rescheduling.
            if (enabled)
            {
                StartCoroutine(PlayAnimationAfterDelay());
            }
        }

        /// <summary>
        /// Treats layer 0 as idle once its current state has run past one full cycle and no
        /// transition is underway.
        /// </summary>
        bool IsAnimatorIdle(Animator animator)
        {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f && !animator.IsInTransition(0);
        }
    }
}
