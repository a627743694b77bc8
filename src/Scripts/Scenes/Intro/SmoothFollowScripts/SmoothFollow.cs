using UnityEngine;

namespace MelteVan
{
    public class SmoothFollow : MonoBehaviour
    {
        public Vector3 cameraOffset;
        public float stopOffsetX = -3;
        private const float smoothDampTime = 0.5f;

        private Transform cameraTransform;
        private Transform target;
        private Vector3 smoothDampVelocity;
        private Player_Controller playerController;
        
        private bool useFixedUpdate;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void Start()
        {
            UpdateInitialCameraPosition();
        }

        /// <summary>
        /// Without a player the component disables itself, so neither update loop nor Start's
        /// initial positioning runs.
        /// </summary>
        private void SetInitialReferences()
        {
            if (Player_Master.Instance == null)
            {
                enabled = false;
                return;
            }
            
            // Read once; the camera moves in whichever loop the game settings choose, never in
            // both.
            useFixedUpdate = Settings.gameSettings.useFixedUpdate;
            target = Player_Master.Instance.transform;
            cameraTransform = gameObject.transform;
            playerController = Player_Master.Instance.GetComponent<Player_Controller>();
        }

        private void Update()
        {
            if (!useFixedUpdate)
            {
                UpdateCameraPosition();
            }
        }

        private void FixedUpdate()
        {
            if (useFixedUpdate)
            {
                UpdateCameraPosition();
            }
        }

        private void UpdateCameraPosition()
        {
            if (GameManager_Master.Instance.gameOver)
            {
                return;
            }
            
            // Stop mode is a stop input while not jumping, or the player being almost dead
            // regardless of input.
            var stop = InputManager.Stop() && !playerController.playerInJump || Player_Master.Instance.AlmostDead;

            var position = transform.position;
            // Follows the target on x only; the y target is the current camera y plus
            // cameraOffset.y, and in stop mode the x offset becomes stopOffsetX.
            var target = new Vector3(this.target.position.x, position.y, position.z) +
                         new Vector3(stop ? stopOffsetX : cameraOffset.x, cameraOffset.y);
            // Stop mode damps over 1 second instead of 0.5, so the camera settles more slowly.
            cameraTransform.position = Vector3.SmoothDamp(
                cameraTransform.position,
                target,
                ref smoothDampVelocity,
                stop ? 1.0f : smoothDampTime);
        }

        /// <summary>
        /// Snaps x without smoothing so the first frame starts on the player or on the custom spawn
        /// point.
        /// </summary>
        private void UpdateInitialCameraPosition()
        {
            var position = cameraTransform.position;
            if (!Settings.gameSettings.spawnPlayerInCustomPoint)
            {
                position = new Vector3(target.position.x, position.y, position.z);
            }
            else
            {
                var spawnPoint = GameReferences.playerSpawnPoint.transform;
                position = new Vector3(spawnPoint.position.x, cameraTransform.position.y, position.z);
            }

            cameraTransform.position = position;
        }
    }
}
