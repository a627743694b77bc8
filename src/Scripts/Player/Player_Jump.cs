/*
 * Handles the player's jump. On the master's jump event it jumps only when grounded and not
 * stunned, plays a random jump sound and disarms jump input until Player_Input re-arms it.
 * Whenever attributes are updated, it recomputes jump height from a base of 3 through the master's
 * attribute calculation event. It clamps the result to 0.5–6 and writes it as both the
 * controller's minimum and maximum jump height.
 */
using UnityEngine;

namespace MelteVan 
{
    [DisallowMultipleComponent]
    public class Player_Jump : MonoBehaviour 
    {
        [HideInInspector]
        public float dynamicJumpHeight;

        [SerializeField]
        protected AudioClip[] sounds;

        private const float maxjumpHeight = 6f;
        private readonly float baseJumpHeight = 3f;
        private readonly float minjumpHeight = 0.5f;

        private Player_Controller playerController;
        private Controller2D controller;
        private Player_Input playerInput;

        #region Events

        private void OnEnable()
        {
            SetInitialReferences();

            MasterSingleton<Player_Master>.Instance.EventJump += PlayerJump;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes += UpdateControllerJumpHeight;
        }

        private void OnDisable()
        {
            if(MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.EventJump -= PlayerJump;
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes -= UpdateControllerJumpHeight;
        }

        #endregion Events

        private void SetInitialReferences()
        {
            playerController = GetComponent<Player_Controller>();
            playerInput = GetComponent<Player_Input>();
            controller = GetComponent<Controller2D>();
            // The height is computed on enable so the controller has a value before the first
            // attribute update; this needs the controller reference fetched just above.
            UpdateControllerJumpHeight();
        }

        private void PlayerJump()
        {
            // A non-positive maximum height turns the jump event into a no-op.
            if(playerController.maxJumpHeight <= 0) return;

            if(controller.collisions.below && !playerController.stunned)
            {
                // canJump is cleared so Player_Input sends no further jump until the jump input
                // has been released.
                playerInput.canJump = false;
                PlaySound();
                playerController.OnJumpInputDown();
            }
        }

        private void PlaySound()
        {
            SoundManager.Instance.PlaySingleRandom(sounds);
        }

        private void UpdateControllerJumpHeight()
        {
            // With no subscriber, the master returns 0 here, which the clamp below raises to the
            // 0.5 minimum.
            MasterSingleton<Player_Master>.Instance.CallEventCalculatePlayerAttribute(out dynamicJumpHeight, baseJumpHeight, ItemFeatureTypes.JumpHeight, BuffTypes.Jump);
            
            if(dynamicJumpHeight < minjumpHeight)
            {
                dynamicJumpHeight = minjumpHeight;
            }

            if(dynamicJumpHeight > maxjumpHeight)
            {
                dynamicJumpHeight = maxjumpHeight;
            }

            // Minimum and maximum get the same value, so the controller recomputes its jump from a
            // single height.
            playerController.maxJumpHeight = dynamicJumpHeight;
            playerController.minJumpHeight = dynamicJumpHeight;
            playerController.UpdateJumpHeight();
        }
    }
}
