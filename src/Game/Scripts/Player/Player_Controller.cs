/*
 * Moves the player as a 2D platformer character through Controller2D and drives the Knight
 * animator from the resulting motion. Each frame, in either Update or FixedUpdate depending on a
 * game setting, it works out velocity from input, player speed and state flags. It then applies
 * gravity, moves the controller, and clears vertical velocity on contact. Finally it tilts the
 * sprite and picks an animator state. Other components set the public flags such as attack,
 * stunned and stopped, and these flags change both the movement and the animation priority.
 */
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Controller2D))]
    public class Player_Controller : MonoBehaviour
    {
        public float maxJumpHeight = 4f;
        public float minJumpHeight = 1f;
        public float timeToJumpApex = .4f;
        public float jumpDelay = 0.2f;
        [HideInInspector] public bool stunned;
        [HideInInspector] public bool stopped;
        [HideInInspector] public bool stoppedInAir;
        [HideInInspector] public bool attack;
        [HideInInspector] public bool interact;
        [HideInInspector] public bool search;
        [HideInInspector] public bool almostDead;
        [HideInInspector] public Vector3 velocity;

        /// <summary>
        /// Picks which loop runs the movement; the other one returns immediately.
        /// </summary>
        private bool useFixedUpdate;
        private const float breakTimeAirborne = 0.4f;
        private const float accelerationTimeAirborne = 1.2f;
        private const float accelerationTimeGrounded = 0.3f;
        /// <summary>
        /// Counts up while airborne and resets on landing; used to delay the Fall animation.
        /// </summary>
        private float timeInTheAir;

        [HideInInspector] public bool playerInJump;
        [HideInInspector] public bool springEffect;
        [HideInInspector] public Vector3 additionalVelocity;

        /// <summary>
        /// Set when a jump starts from a stopped state, which keeps horizontal velocity at zero
        /// until landing.
        /// </summary>
        private bool jumpFromIdle;

        /// <summary>
        /// Both gravity and jumpVelocity stay 0 until UpdateJumpHeight is called.
        /// </summary>
        private float gravity;
        private float jumpVelocity;
        private float velocityXSmoothing;

        public float rockingAngle = 5f; //градус покачивания игрока в Sin
        public float tiltAngle = 20f;   //градус наклона при движении

        private Vector2 directionalInput;
        private Controller2D controller;
        private Animator playerAnimator;

        private float sinTimer;

        void Start()
        {
            useFixedUpdate = Settings.gameSettings.useFixedUpdate;
            controller = GetComponent<Controller2D>();
            playerAnimator = GetComponentInChildren<Animator>();
        }

        public void UpdateJumpHeight()
        {
            // Example: maxJumpHeight 4 and apex time 0.4 give gravity -50, so jumpVelocity is 20.
            gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
            jumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
            // Gravity is then replaced with a value that does not depend on maxJumpHeight: for an
            // apex time of 0.4 it is -37.5.
            gravity = -6f / Mathf.Pow(timeToJumpApex, 2);
        }

        void FixedUpdate()
        {
            if (!useFixedUpdate)
            {
                return;
            }
            // Inside FixedUpdate, Time.deltaTime returns the fixed step.
            sinTimer += Time.deltaTime;
            
            CalculateVelocity();
            controller.Move(velocity * Time.fixedDeltaTime, directionalInput);
            if (controller.collisions.above || controller.collisions.below)
            {
                if (controller.collisions.slidingDownMaxSlope)
                {
                    // When sliding down a slope steeper than the maximum, vertical speed builds
                    // along the slope normal instead of being zeroed.
                    velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.fixedDeltaTime;
                }
                else
                {
                    velocity.y = 0;
                }
            }
            // Upright while jumping. Otherwise the sprite sways: at velocity.x 8 the angle
            // oscillates between 15° and 25°. Each frame it eases halfway toward the target.
            playerAnimator.transform.localRotation = playerInJump 
                ? Quaternion.Slerp(playerAnimator.transform.localRotation, Quaternion.Euler(0f, 0f, 0f), 0.5f) 
                : Quaternion.Slerp(playerAnimator.transform.localRotation, Quaternion.Euler(0f, 0f, (Mathf.Sin(sinTimer * Mathf.PI * 1.25f) * rockingAngle + tiltAngle) * (velocity.x / 8)), 0.5f);
            
            UpdateTimeInTheAir();
            UpdateAnimationVariables();
        }

        void LateUpdate()
        {
        }

        void Update()
        {
            if (useFixedUpdate)
            {
                return;
            }
            sinTimer += Time.deltaTime;
            
            CalculateVelocity();
            controller.Move(velocity * Time.deltaTime, directionalInput);
            if (controller.collisions.above || controller.collisions.below)
            {
                if (controller.collisions.slidingDownMaxSlope)
                {
                    velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
                }
                else
                {
                    velocity.y = 0;
                }
            }
            playerAnimator.transform.localRotation = playerInJump 
                ? Quaternion.Slerp(playerAnimator.transform.localRotation, Quaternion.Euler(0f, 0f, 0f), 0.5f) 
                : Quaternion.Slerp(playerAnimator.transform.localRotation, Quaternion.Euler(0f, 0f, (Mathf.Sin(sinTimer * Mathf.PI * 1.25f) * rockingAngle + tiltAngle) * (velocity.x / 8)), 0.5f);
            
            UpdateTimeInTheAir();
            UpdateAnimationVariables();
        }

        public void SetDirectionalInput(Vector2 input)
        {
            directionalInput = input;
        }

        public void OnJumpInputDown()
        {
            // Jumps only when grounded and not stunned.
            if (!controller.collisions.below || stunned)
            {
                return;
            }
            playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Jump);
            velocity.y = jumpVelocity;
            playerInJump = true;
            if (stopped)
            {
                jumpFromIdle = true;
            }
        }

        void CalculateVelocity()
        {
            var targetVelocityX = directionalInput.x * MasterSingleton<Player_Master>.Instance.Speed;
            if (controller.collisions.right)
            {
                // Movement into a wall on the right is cut to a third of the target speed.
                targetVelocityX = targetVelocityX / 3f;
            }
            if (springEffect)
            {
                // While a spring launch is active, horizontal speed is held rather than steered.
                targetVelocityX = velocity.x;
            }

            if (stunned || stopped || jumpFromIdle || controller.collisions.destructableAhead ||
                almostDead)
            {
                // Stunned keeps its current horizontal velocity. Other stop states zero it, but
                // not while the game is paused at time scale 0.
                if (!stunned && Time.timeScale > 0f)
                {
                    velocity.x = 0f;
                }
            }
            else if (stoppedInAir)
            {
                // Stopping mid-air eases speed toward a third of its current value over 0.4 s
                // instead of halting at once.
                targetVelocityX = velocity.x / 3f;
                velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing,
                    breakTimeAirborne);
            }
            else
            {
                velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing,
                    (controller.collisions.below)
                        ? accelerationTimeGrounded
                        : accelerationTimeAirborne);
            }
            // Gravity is added after the horizontal logic and uses the same time step as the
            // active loop.
            velocity.y += gravity * (useFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime);
        }

        void UpdateTimeInTheAir()
        {
            if (!controller.collisions.below)
            {
                this.timeInTheAir += useFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;
                return;
            }
            // Landing clears the jump, spring and idle-jump flags.
            this.timeInTheAir = 0f;
            this.playerInJump = false;
            this.springEffect = false;
            this.jumpFromIdle = false;
        }

        void UpdateAnimationVariables()
        {
            //Movement
            if (velocity.x < 0.05)
            {
                playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Idle);
            }
            else
            {
                playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Run);
            }
            //Jump&Fall
            if (playerInJump)
            {
                playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Jump);
                // Switches to Fall only after 0.1 s in the air and once the player is no longer
                // rising.
                if (this.timeInTheAir > 0.1f &&
                    playerAnimator.GetInteger(AnimConstants.Knight.State) !=
                    AnimConstants.KnightStates.Stun && velocity.y <= 0f)
                {
                    playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Fall);
                }
            }
            //Attack
            if (attack)
            {
                playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Attack);
            }
            //Interact
            if (interact)
            {
                playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Interact);
            }
            //Search
            if (search)
            {
                playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Search);
            }
            //Die
            if (almostDead)
            {
                // Resets playback speed, which attacks may have changed, before the death
                // animation plays.
                playerAnimator.speed = 1f;
                playerAnimator.SetInteger(AnimConstants.Knight.State, AnimConstants.KnightStates.Die);
            }
        }
    }
}
