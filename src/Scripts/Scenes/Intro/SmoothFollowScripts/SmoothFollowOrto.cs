using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Keeps the camera centred between the ceiling above the player and the ground below, with
    /// orthographic size equal to half that gap.
    /// </summary>
    public class SmoothFollowOrto : MonoBehaviour
    {
        [SerializeField] protected bool isOrthographicCamera;
        public Vector3 cameraOffset;
        public float topEdgeMargin = 1;
        public float bottomEdgeMargin = 0.2f;
        public float stopOffsetX = -3;

        private const float smoothDampTime = 0.5f;
        private const float zoomSmoothTime = 1;
        
        private bool useFixedUpdate;
        private Transform target;
        private Vector3 smoothDampVelocity;
        private float zoomVelocity;
        private Transform cameraTransform;
        private Vector3 middlePoint;
        private float cameraDistance;
        private Camera[] followCameras;
        private bool initialPositionIsSet;
        private Player_Controller playerController;

        private void Awake()
        {
            // With no player the component disables itself, so neither update method runs on unset
            // references.
            if (Player_Master.Instance == null)
            {
                enabled = false;
                return;
            }
            
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            useFixedUpdate = Settings.gameSettings.useFixedUpdate;
            followCameras = GetComponentsInChildren<Camera>();
            target = Player_Master.Instance.transform;
            playerController = Player_Master.Instance.GetComponent<Player_Controller>();
            cameraTransform = gameObject.transform;
        }
        
        /// <summary>
        /// The gameSettings.useFixedUpdate setting picks either Update or FixedUpdate to move the
        /// camera, never both.
        /// </summary>
        private void Update()
        {
            if (!useFixedUpdate)
            {
                if (!initialPositionIsSet)
                {
                    UpdateInitialCameraPosition();
                }

                UpdateCameraPosition();
            }
        }

        private void FixedUpdate()
        {
            if (useFixedUpdate)
            {
                if (!initialPositionIsSet)
                {
                    UpdateInitialCameraPosition();
                }

                UpdateCameraPosition();
            }
        }

        private void UpdateCameraPosition()
        {
            if (GameManager_Master.Instance.gameOver)
            {
                return;
            }
            
            // && binds tighter than ||, so AlmostDead alone is enough to count as stopped.
            var stop = InputManager.Stop() && !playerController.playerInJump || Player_Master.Instance.AlmostDead;
            
            var nextPosition = GetCameraNextPosition(target.position, stop);

            foreach (var cur in followCameras)
            {
                var curSmoothTime = 1.0f;
                // Zooming in, or a target to the left of the camera, eases three times slower than
                // the normal one second.
                if (cameraDistance < cur.orthographicSize || nextPosition.x < cameraTransform.position.x)
                {
                    curSmoothTime = 3f;
                }
                
                cur.orthographicSize = Mathf.SmoothDamp(
                    cur.orthographicSize,
                    cameraDistance,
                    ref zoomVelocity,
                    curSmoothTime);

                if (!isOrthographicCamera)
                {
                    // For a non-orthographic camera, depth follows the zoom value. With several
                    // cameras, the last one's size sets z.
                    nextPosition.z = -cur.orthographicSize;
                }
            }

            var curSmoothDampTime = stop ? 1f : smoothDampTime;
            cameraTransform.position = Vector3.SmoothDamp(
                cameraTransform.position,
                nextPosition,
                ref smoothDampVelocity,
                curSmoothDampTime);
        }

        private Vector3 GetCameraNextPosition(Vector3 targetPosition, bool stopped)
        {
            var topPosition = GetCeilingPosition(targetPosition) + new Vector3(0, topEdgeMargin);
            var height = GetGroundPosition(targetPosition) + new Vector3(0, bottomEdgeMargin) - topPosition;
            // Example: ceiling at y 5 plus margin 1 gives top 6, and ground at -2 plus 0.2 gives
            // -1.8. Height is then -7.8, the middle is y 2.1 and cameraDistance is 3.9.
            middlePoint = topPosition + 0.5f * height;
            // The camera's own depth is kept; only x and y come from the raycasts.
            middlePoint = new Vector3(middlePoint.x, middlePoint.y, transform.position.z);
            cameraDistance = height.magnitude / 2;
            // While stopped, stopOffsetX replaces the normal x offset. The y offset applies in
            // both cases.
            return middlePoint + new Vector3(stopped ? stopOffsetX : cameraOffset.x, cameraOffset.y);
        }

        private void UpdateInitialCameraPosition()
        {
            if (!Settings.gameSettings.spawnPlayerInCustomPoint)
            {
                cameraTransform.position = GetCameraNextPosition(target.position, false);
            }
            else
            {
                var spawnPoint = GameReferences.playerSpawnPoint.transform;
                cameraTransform.position = GetCameraNextPosition(spawnPoint.position, false);
            }

            foreach (var cur in followCameras)
            {
                cur.orthographicSize = cameraDistance;

                if (!isOrthographicCamera)
                {
                    cameraTransform.position = new Vector3(cameraTransform.position.x,
                        cameraTransform.position.y, -cur.orthographicSize);
                }
            }
        }

        private Vector3 GetCeilingPosition(Vector3 rayPoint)
        {
            // Initial placement repeats every frame until a ceiling is found above the point. The
            // ray length is Screen.height in world units.
            var hit = Physics2D.Raycast(rayPoint, Vector2.up, Screen.height, 16384);
            if (hit.collider != null)
            {
                initialPositionIsSet = true;
            }
            // A miss returns the world origin, not the ray point, which shifts the midpoint toward
            // zero.
            return hit.collider != null ? new Vector3(rayPoint.x, rayPoint.y + hit.distance, rayPoint.z) : Vector3.zero;
        }

        private Vector3 GetGroundPosition(Vector3 rayPoint)
        {
            var hit = Physics2D.Raycast(rayPoint, Vector2.down, Screen.height, 1048576);
            return hit.collider != null ? new Vector3(rayPoint.x, rayPoint.y - hit.distance, rayPoint.z) : Vector3.zero;
        }
    }
}
