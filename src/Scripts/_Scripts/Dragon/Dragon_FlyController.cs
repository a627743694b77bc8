/*
 * Drives a dragon that flies toward the player's collider centre and runs along the ground when
 * FlyController2D reports it is at ground level. Each physics step, when useFixedUpdate is set, it
 * faces the player, starts an attack within two units, computes velocity, tilts the body to the
 * slope and moves through FlyController2D. After death or game over it only updates animation and
 * raises the sleep event. Dragon_Master's stop, start and end-attack events toggle the stopped and
 * inAttack flags that the velocity and attack checks read.
 */
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Movement control for Chase Dragon
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(FlyController2D))]
    public class Dragon_FlyController : MonoBehaviour
    {
        public Vector3 velocity;

        public float maxSpeed = 7f;
        public float accelerationTime = 0.4f;

        float velocityXSmoothing;
        float rotateSmoothing;

        FlyController2D flyController2D;
        Animator dragonAnimator;

        /// <summary>
        /// This is the horizontal gap the player must keep ahead of the head in the facing
        /// direction; closer than this, horizontal velocity is zeroed.
        /// </summary>
        [HideInInspector]
        public float minPlayerDistance = 3f;

        [HideInInspector]
        public bool useFixedUpdate;

        [HideInInspector]
        public bool inAttack;
        bool stopped;

        enum Direction { Forward, Backward };
        Direction direction;

        Player_Die playerDie;

        Collider2D playerCollider;
        Transform dragonHead;


        /// <summary>
        /// Added to velocity.y on every grounded step, so downward speed keeps accumulating while
        /// running.
        /// </summary>
        const float runGravity = -6f;

        void OnEnable()
        {
            MasterSingleton<Dragon_Master>.Instance.EventStopMove += StopMove;
            MasterSingleton<Dragon_Master>.Instance.EventStartMove += StartMove;
            MasterSingleton<Dragon_Master>.Instance.EventEndAttack += EndAttack;
        }

        void OnDisable()
        {
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.EventStopMove -= StopMove;
            MasterSingleton<Dragon_Master>.Instance.EventStartMove -= StartMove;
            MasterSingleton<Dragon_Master>.Instance.EventEndAttack -= EndAttack;
        }

        void Start()
        {
            SetInitialReferences();
            CheckAsserts();
        }

        void SetInitialReferences()
        {
            var dragonFireParticle = GetComponentInChildren<ParticleSystem>();
            // The head is the fire particle's transform; distances and angles to the player are
            // measured from it.
            dragonHead = dragonFireParticle.transform;

            playerCollider = Player_Master.Instance.GetComponent<BoxCollider2D>();
            playerDie = Player_Master.Instance.GetComponent<Player_Die>();
            flyController2D = GetComponent<FlyController2D>();
            dragonAnimator = GetComponentInChildren<Animator>();

            UpdateDragonDirection();
            // Velocity starts at full speed in the facing direction, so the smoothing begins from
            // cruising speed.
            var dir = direction == Direction.Forward ? 1 : -1;
            velocity.x = Vector2.right.x * maxSpeed * dir;
        }

        void CheckAsserts()
        {
        }

        void FixedUpdate()
        {
            if (!useFixedUpdate) return;

            if(playerDie.playerIsDead || MasterSingleton<GameManager_Master>.Instance.gameOver)
            {
                UpdateAnimationVariables();
                MasterSingleton<Dragon_Master>.Instance.CallEventSleep();
                return;
            }

            UpdateDragonDirection();
            CheckForAttack();
            CalculateVelocity();
            RotateDragon();

            flyController2D.Move(velocity * Time.fixedDeltaTime);
            UpdateAnimationVariables();
        }

        float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
        {
            // The sign comes from the dot product with vec1 rotated 90 degrees counterclockwise:
            // vec1 (1,0) with vec2 (0,1) gives +90, and with vec2 (0,-1) gives -90.
            var sign = Vector2.Dot(new Vector2(-vec1.y, vec1.x), vec2) < 0 ? -1f : 1f;
            return Vector2.Angle(vec1, vec2) * sign;
        }

        void UpdateDragonDirection()
        {
            // Each change of side mirrors localScale.x once; since direction starts as Forward, a
            // dragon placed right of the player flips on the first call.
            if (transform.position.x < Player_Master.Instance.transform.position.x)
            {
                if (direction == Direction.Backward)
                {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    direction = Direction.Forward;
                }
            }
            else
            {
                if (direction != Direction.Backward)
                {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                    direction = Direction.Backward;
                }
            }
        }

        void CalculateVelocity()
        {
            Debug.Log($"dragon maxSpeed = {maxSpeed}");
            var dir = direction == Direction.Forward ? 1 : -1;
            var targetVelocityX = Vector2.right.x * maxSpeed * dir;

            // Ground mode: at fly height and ground distance of 0.1 or less, the dragon runs and
            // eases x toward the target speed.
            if (flyController2D.currentFlyHeight <= .1f && flyController2D.groundDistance <= .1f)
            {
                velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, accelerationTime);
                velocity.y += runGravity;
            }
            else
            {
                var playerPosition = GetPlayerHeadPosition();
                var dragonPos  = new Vector2(playerPosition.x, dragonHead.position.y);
                // 180 minus the angle between a horizontal vector and the head-to-player vector
                // gives the elevation of the line to the player. Head (0,0) and player (3,4) give
                // an angle of 126.87, so 53.13 results; at speed 7, dy = 5.6 and dx = 4.2, moving
                // along that line.
                var angle = 180 - Mathf.Abs(AngleBetweenVector2((Vector2)dragonHead.position - dragonPos,
                                                                playerPosition - (Vector2)dragonHead.position));
                // The sine is non-negative from 0 to 180 degrees, so the vertical direction comes
                // from this sign instead.
                var sign = playerPosition.y > dragonHead.position.y ? 1f : -1f;

                var vel = Mathf.Abs(targetVelocityX);
                var dy = Mathf.Sin(angle * Mathf.Deg2Rad) * vel;
                var dx = Mathf.Cos(angle * Mathf.Deg2Rad) * vel * Mathf.Sign(targetVelocityX);

                velocity.x = Mathf.SmoothDamp(velocity.x, dx, ref velocityXSmoothing, accelerationTime);
                velocity.y = dy * sign;
            }

            // Only horizontal motion is cancelled; vertical motion still follows the player or
            // gravity.
            if (!IsPlayerAhead() || stopped)
                velocity.x = 0;
        }

        void RotateDragon()
        {
            // Slope tilt is limited to 30 degrees either way and negated when descending.
            var currentSlopeAngle = Mathf.Clamp(flyController2D.collisions.slopeAngle, -30, 30);

            if (flyController2D.collisions.descendingSlope)
                currentSlopeAngle = -currentSlopeAngle;
            // Euler z is read as 0 to 360; values above 180 become negative, e.g. 350 becomes -10,
            // so smoothing takes the short way toward the target.
            var currentRotation = dragonAnimator.transform.parent.eulerAngles.z > 180 ? dragonAnimator.transform.parent.eulerAngles.z - 360 : dragonAnimator.transform.parent.eulerAngles.z;

            if (!flyController2D.collisions.descendingSlope && !flyController2D.collisions.climbingSlope)
                currentSlopeAngle = 0;

            var angle = Mathf.SmoothDamp(currentRotation, currentSlopeAngle, ref rotateSmoothing, accelerationTime);

            dragonAnimator.transform.parent.eulerAngles = new Vector3(0, 0, angle);
        }

        void UpdateAnimationVariables()
        {
            // Later SetInteger calls override earlier ones: Fly first, then Run or Idle when
            // grounded, then Idle on game over. When the dragon is stopped in the air, the state
            // is left as it was.
            if (!stopped)
                dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Fly);

            if(flyController2D.currentFlyHeight <= .1f && flyController2D.groundDistance <= .1f)
            {
                Log.DebugLog("Run");
                dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Run);
                if (velocity.x <= .01f)
                {
                    Log.DebugLog("Idle");
                    dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Idle);
                }
            }

            if (MasterSingleton<GameManager_Master>.Instance.gameOver)
                dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Idle);
        }

        void StopMove()
        {
            stopped = true;
        }

        void StartMove()
        {
            stopped = false;
        }

        void CheckForAttack()
        {
            if(MasterSingleton<Player_Master>.Instance.AlmostDead)
            {
                inAttack = false;
                return;
            }

            // Beyond two units no attack starts; the permitted height drops to 0.2 when the dragon
            // is barely moving horizontally.
            if (GetDistanceToPlayer() > 2)
            {
                flyController2D.permittedHeight = velocity.x <= .05f ? .2f : flyController2D.flyHeight;
                return;
            }

            // inAttack blocks repeat requests until EndAttack clears it, and Dragon_Attack's
            // cooldown path also triggers EndAttack.
            if (inAttack) return;

            inAttack = true;

            MasterSingleton<Dragon_Master>.Instance.CallEventStartAttackAnimation();
        }

        void EndAttack()
        {
            inAttack = false;
        }

        float GetDistanceToPlayer()
        {
            // The player point is converted to a Vector3 with z zero, so the head's z also enters
            // the distance.
            return Vector3.Distance(new Vector2(playerCollider.bounds.center.x, playerCollider.bounds.center.y), dragonHead.position);
        }

        bool IsPlayerAhead()
        {
            var playerPosition = GetPlayerHeadPosition();
            if (direction == Direction.Forward)
                return playerPosition.x - dragonHead.position.x > minPlayerDistance;

            return dragonHead.position.x - playerPosition.x > minPlayerDistance;
        }

        Vector2 GetPlayerHeadPosition()
        {
            return new Vector2(playerCollider.bounds.center.x, playerCollider.bounds.center.y);
        }
    }
}
