/*
 * Runs a repeating grow cycle for the dragon. Start schedules Grow after a random delay unless
 * silentOnStart is set. When the delay ends, Grow raises EventStartGrowAnimation through
 * Dragon_Master, but only if the game is not over and the dragon is not attacking. This component
 * handles that event itself: it fires the animator trigger, remembers the flame flag and plays a
 * sound. EventGrow is raised from outside this file and lands in DragonGrow, which may breathe
 * fire, shakes the camera and schedules the next Grow, so the cycle only continues if something
 * raises EventGrow after the animation starts.
 */
using EZCameraShake;
using System.Collections;
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Dragon_Grow : MonoBehaviour
    {
        public bool silentOnStart;
        /// <summary>
        /// Every delay is drawn from Random.Range(growInterval, growInterval + growIntervalRange),
        /// so the defaults give between 50 and 100 seconds.
        /// </summary>
        public float growInterval = 50f;
        public float growIntervalRange = 50f;
        public float growRadus = 60;

        private Animator dragonAnimator;
        private bool breatheFire;
        /// <summary>
        /// Read only for its inAttack flag, to postpone growing during an attack.
        /// </summary>
        private Dragon_FollowPath dragonFollowPath;
        private CameraShaker cameraShaker;
        /// <summary>
        /// Rebuilt before every shake, and set to null when the player is too far away for a shake.
        /// </summary>
        private CameraShakeInstance cameraShakeInstance;

        private void OnEnable()
        {
            SetInitialReferences();
            CheckAsserts();

            MasterSingleton<Dragon_Master>.Instance.EventStartGrowAnimation += StartGrowAnimation;
            MasterSingleton<Dragon_Master>.Instance.EventGrow += DragonGrow;
        }

        private void OnDisable()
        {
            // During teardown the singleton may already be gone, so unsubscribing is skipped
            // instead of dereferencing null.
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.EventStartGrowAnimation -= StartGrowAnimation;
            MasterSingleton<Dragon_Master>.Instance.EventGrow -= DragonGrow;
        }

        private void Start()
        {
            if (!silentOnStart)
                StartCoroutine(Grow(Random.Range(growInterval, growInterval + growIntervalRange)));
        }

        private void SetInitialReferences()
        {
            dragonAnimator = GetComponentInChildren<Animator>();
            dragonFollowPath = GetComponent<Dragon_FollowPath>();
            // Camera.main is looked up once per enable, so a camera swapped in later is not picked
            // up.
            cameraShaker = Camera.main.GetComponent<CameraShaker>();
        }

        private void CheckAsserts()
        {
        }

        private void StartGrowAnimation(bool needFlame)
        {
            dragonAnimator.SetTrigger(AnimConstants.Dragon.Grow);
            // The flag is held until DragonGrow runs, which turns it into a CallEventBreatheFire
            // and clears it.
            breatheFire = needFlame;

            StartCoroutine(PlayGrowSound());
        }

        private void DragonGrow()
        {
            if (breatheFire)
            {
                MasterSingleton<Dragon_Master>.Instance.CallEventBreatheFire();
                breatheFire = false;
            }

            ShakeCamera();

            // With the defaults, Random.Range(50, 100) picks the next delay, for example 73.4
            // seconds.
            float timeToGrow = Random.Range(growInterval, growInterval + growIntervalRange);
            StartCoroutine(Grow(timeToGrow));
        }

        private IEnumerator Grow(float timeToGrow)
        {
            yield return new WaitForSeconds(timeToGrow);

            // Ending here schedules nothing further, so game over stops the grow chain for good.
            if (MasterSingleton<GameManager_Master>.Instance.gameOver)
                yield break;

            // Check if dragon in attack, don't grow
            if (!dragonFollowPath.inAttack)
            {
                // If dragon not in attack state
                MasterSingleton<Dragon_Master>.Instance.CallEventStartGrowAnimation(breatheFire);
            }
            // If dragon in attack, get next grow
            else
            {
                // An attack does not break the chain; the timer is simply re-rolled with a fresh
                // random delay.
                StartCoroutine(Grow(Random.Range(growInterval, growInterval + growIntervalRange)));
            }
        }

        private void ShakeCamera()
        {
            RegenerateShakeInstance();

            if (cameraShakeInstance != null)
                cameraShaker.Shake(cameraShakeInstance);
        }

        private void RegenerateShakeInstance()
        {
            // Sets the shake's position influence to 0.25 on x and y and 0 on z, so the camera
            // only shakes in the screen plane.
            Vector3 vector = Vector3.one * 0.25f;
            vector = new Vector3(vector.x, vector.y, 0);

            float distanceMultiplier = GetDistanceMultiplier();
            // A multiplier of zero leaves no shake instance, and ShakeCamera's null check then
            // skips shaking.
            if (distanceMultiplier <= 0)
            {
                cameraShakeInstance = null;
                return;
            }

            // All four EZCameraShake values (magnitude 1.3, roughness 20, fade-in 4.1, fade-out
            // 1.5) are scaled by the same multiplier. At 0.5, for example, they become 0.65, 10,
            // 2.05 and 0.75.
            cameraShakeInstance = new CameraShakeInstance(1.3f * distanceMultiplier, 20 * distanceMultiplier, 4.1f * distanceMultiplier, 1.5f * distanceMultiplier)
                                           {
                                               PositionInfluence = vector,
                                               RotationInfluence = new Vector3(0, 0, 1)
                                           };
        }

        private float GetDistanceMultiplier()
        {
            // Vector2.Distance drops z, so only the XY separation between player and dragon is
            // passed to Linear with the bounds 10, 70 and 1, 0.
            float distanceMultiplier = StaticFunctions.Linear(Vector2.Distance(MasterSingleton<Player_Master>.Instance.transform.position, MasterSingleton<Dragon_Master>.Instance.transform.position),
                                                    10, 70,
                                                    1, 0);
            // Clamping keeps the result within 0 to 1, whatever Linear returns outside its range.
            if (distanceMultiplier > 1) distanceMultiplier = 1;
            if (distanceMultiplier < 0) distanceMultiplier = 0;

            return distanceMultiplier;
        }

        private IEnumerator PlayGrowSound()
        {
            // The half-second wait lines the roar up after the grow trigger. Index 1 selects the
            // second clip in Dragon_Sounds.dragonSounds.
            yield return new WaitForSeconds(0.5f);

            MasterSingleton<Dragon_Master>.Instance.CallEventPlaySound(1);
        }
    }
}
