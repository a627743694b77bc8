/*
 * Reads player input once per frame, in Update or in FixedUpdate depending on a game setting, and
 * turns it into player actions. While the debug button is held the debug time scale applies, and
 * the stored scale is restored on release. The stop input halts the runner unless a can't-stop
 * buff is active; otherwise the direction is right. A jump press raises the master's jump event,
 * or the attack animation event when a destructible object is ahead.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan 
{
    [DisallowMultipleComponent]
    public class Player_Input : MonoBehaviour
    {
        /// <summary>
        /// When false, the jump is re-armed every frame, so holding the jump input can trigger
        /// repeated jumps.
        /// </summary>
        public bool jumpOnlyOnce = true;
        [HideInInspector]
        public bool canJump = true;

        private Player_Controller playerController;
        private Player_Die playerDie;
        private Controller2D controller;

        private bool timeScaleChanged;
        private const float disablePlayerDelay = 2f;

        private bool useFixedUpdate;

        #region Unity Methods
        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            // The setting is read once at start, so changing it later does not switch this
            // component between the two update loops.
            useFixedUpdate = Settings.gameSettings.useFixedUpdate;

            playerController = GetComponent<Player_Controller>();
            playerDie = GetComponent<Player_Die>();

            controller = GetComponent<Controller2D>();
        }

        private void FixedUpdate()
        {
            if(!useFixedUpdate) return;

            CheckPlayerInput();
        }

        private void Update()
        {
            if(useFixedUpdate) return;

            CheckPlayerInput();
        }
        #endregion Unity Methods

        private void CheckPlayerInput()
        {
            // Nothing below runs while almost dead, dead or game over, including restoring the
            // debug time scale, so a scale set earlier stays until input is processed again.
            if(playerController.almostDead || playerDie.playerIsDead || MasterSingleton<GameManager_Master>.Instance.gameOver) return;

            if(InputManager.DebugButton())
            {
                if(Time.timeScale != Settings.gameSettings.debugTimeScale)
                {
                    // The prior scale is stored only when it differs from the debug one, so
                    // holding the button over several frames does not overwrite the stored scale
                    // with the debug value.
                    GameManager_TimeScale.storedTimeScale = Time.timeScale;
                }
                MasterSingleton<GameManager_Master>.Instance.CallEventSetTimeScale(Settings.gameSettings.debugTimeScale);
                timeScaleChanged = true;
            }
            else if(timeScaleChanged)
            {
                // This runs once, on the first processed frame after the debug button is released.
                MasterSingleton<GameManager_Master>.Instance.CallEventSetTimeScale(GameManager_TimeScale.storedTimeScale);
                timeScaleChanged = false;
            }

            bool jumpDown = InputManager.Jump();
            bool stopDown = InputManager.Stop();
            Vector2 direction = Vector2.zero;

            // Stopping is refused while any bonus has the CanNotStop buff type; the runner then
            // keeps moving right as if stop were not pressed.
            if(stopDown && MasterSingleton<Player_Master>.Instance.Bonuses.All(b => b.buffType != BuffTypes.CanNotStop))
            {
                if(!playerController.playerInJump)
                {
                    playerController.stopped = true;
                }
                else
                {
                    playerController.stoppedInAir = true;
                }
            }
            else
            {
                playerController.stopped = false;
                playerController.stoppedInAir = false;
                direction = Vector2.right;
            }

            playerController.SetDirectionalInput(direction);


            // With jumpOnlyOnce, a jump is re-armed only after a frame where the jump input is up,
            // because Player_Jump clears canJump when a jump happens.
            if(!jumpOnlyOnce || (!canJump && !jumpDown))
            {
                canJump = true;
            }

            // A CanNotJump buff blocks jumping on every frame it is present and overrides the
            // re-arm above.
            if(MasterSingleton<Player_Master>.Instance.Bonuses.Any(b => b.buffType == BuffTypes.CanNotJump))
            {
                canJump = false;
            }

            // A jump press while stop is held does nothing.
            if(canJump && jumpDown && !stopDown)
            {
                // With a destructible object ahead, the jump press becomes an attack on it.
                // Otherwise the jump is skipped while playerController.attack is set.
                if(!controller.collisions.destructableAhead)
                {
                    if(!playerController.attack)
                    {
                        MasterSingleton<Player_Master>.Instance.CallEventJump();
                    }
                }
                else
                {
                    MasterSingleton<Player_Master>.Instance.CallEventStartAttackAnimation(controller.collisions.destructableObject);
                }
            }
        }
    }
}
