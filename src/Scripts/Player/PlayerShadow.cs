/*
 * Places a shadow on the ground under the player every frame. A ray is cast straight down from the
 * bottom-left of the player's shrunken collider, and the hit point sets the shadow's position. The
 * gap between the player's feet and that point shrinks the sprite and fades it as the player nears
 * jump height.
 */
using UnityEngine;

namespace MelteVan
{
    public class PlayerShadow : MonoBehaviour
    {
        /// <summary>
        /// Each side of the collider is pulled in by this amount, so Expand receives twice it,
        /// negated.
        /// </summary>
        public const float skinWidth = 0.25f;
        private const float minScale = 0.3f;
        private const float maxScale = 1f;
        private const float minAlpha = 0.2f;
        private const float maxAlpha = 0.7f;
        private const float hitDistance = 10f;

        public LayerMask collisionMask;

        public Vector2 shadowOffset;

        // COMPONENT REFERENCES
        private Collider2D playerCollider2d;
        private SpriteRenderer spriteRenderer;

        // PRIVATE VARIABLES AND PROPERTIES
        private Vector2 shadowPosition;
        private float originScaleX;
        private float originScaleY;
        private float playerDistance;
        public RaycastController.RaycastOrigins raycastOrigins; //For shadow balance on ramp to not to fall down

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            playerCollider2d = MasterSingleton<Player_Master>.Instance.GetComponent<BoxCollider2D>();
            spriteRenderer = GetComponent<SpriteRenderer>();

            originScaleX = transform.localScale.x;
            originScaleY = transform.localScale.y;
        }

        private void Update()
        {
            UpdateRaycastOrigins();
            UpdateShadowPosition();
            transform.position = shadowPosition + shadowOffset;
        }

        /// <summary>
        /// Changes shadow position
        /// </summary>
        private void UpdateShadowPosition()
        {
            RaycastHit2D hit = Physics2D.Raycast(raycastOrigins.bottomLeft, Vector2.down, hitDistance, collisionMask);
            // If no ground is hit within hitDistance, the scale stays 0 and the shadow is hidden.
            // The position and distance keep their last values.
            float scale = 0f;

            if (hit)
            {
                shadowPosition = hit.point;
                playerDistance = playerCollider2d.bounds.min.y - shadowPosition.y;
                // The distance is passed with the range 0 to jump height, mapped onto maxScale
                // down to minScale, in that order.
                scale = StaticFunctions.Linear(playerDistance, 0, MasterSingleton<Player_Master>.Instance.JumpHeight, maxScale, minScale);
            }

            transform.localScale = new Vector3(scale * originScaleX, scale * originScaleY, 0);

            float alpha = 0;
            // Above jump height the alpha stays 0, so a high player casts no visible shadow.
            if (playerDistance <= MasterSingleton<Player_Master>.Instance.JumpHeight)
            {
                alpha = StaticFunctions.Linear(playerDistance, 0, MasterSingleton<Player_Master>.Instance.JumpHeight, maxAlpha, minAlpha);
            }

            Colors.SetAlpha(spriteRenderer, alpha);
        }

        public void UpdateRaycastOrigins()
        {
            Bounds bounds = playerCollider2d.bounds;
            // A 2-wide collider becomes 1.5 wide after shrinking by 0.25 on each side.
            bounds.Expand(skinWidth * -2);

            raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
            raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
        }
    }
}
