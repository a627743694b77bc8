/*
 * Moves a flying player while handling collisions, using ray data inherited from
 * RaycastController. Move takes a requested displacement and clamps it in a fixed order:
 * descending-slope handling, horizontal rays (which may start a slope climb), the runaway check,
 * then vertical rays. The vertical rays keep the body currentFlyHeight above the ground before it
 * translates. collisions is reset on every Move and records contacts, with slopeAngleOld carrying
 * the previous move's angle. While anything on runawayCollisionMask lies below, the fly height
 * drops to 0 and canRun is set; otherwise the height eases back toward permittedHeight.
 */
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class FlyController2D : RaycastController
    {
        public LayerMask runawayCollisionMask;

        /// <summary>
        /// flyHeight seeds both currentFlyHeight and permittedHeight in Start.
        /// </summary>
        public float flyHeight = 2f;

        public CollisionInfo collisions;

        [HideInInspector]
        public bool canRun;
        /// <summary>
        /// This is the height that currentFlyHeight eases toward whenever no runaway is below.
        /// </summary>
        [HideInInspector]
        public float permittedHeight;
        /// <summary>
        /// This holds the distance of the last vertical hit. It is not cleared on moves that hit
        /// nothing or have no vertical part.
        /// </summary>
        [HideInInspector]
        public float groundDistance;

        /// <summary>
        /// Vector2.Angle returns 0 to 180, so with 100 only surfaces that overhang past vertical
        /// count as too steep to climb.
        /// </summary>
        private const float maxSlopeAngle = 100f;
        [HideInInspector]
        public float currentFlyHeight;
        /// <summary>
        /// This holds the velocity state for SmoothDamp and must persist between moves.
        /// </summary>
        private float flyHeightSmoothing;
        private const float accelerationTime = 0.3f;

        public override void Start()
        {
            // Assigned before base.Start, so the value is in place when the base initialisation
            // runs.
            dstBetweenRays = 1f;

            base.Start();

            // HorizontalCollisions casts in faceDir even when x is 0, so it needs a valid starting
            // direction.
            collisions.faceDir = 1;

            currentFlyHeight = flyHeight;
            permittedHeight = flyHeight;
        }

        public void Move(Vector2 moveAmount)
        {
            UpdateRaycastOrigins();

            // Reset moves last move's slopeAngle into slopeAngleOld, which lets
            // HorizontalCollisions notice a new slope.
            collisions.Reset();

            // Saved so that a descending-slope change can be undone if a climbable slope is met
            // ahead.
            collisions.moveAmountOld = moveAmount;

            if (moveAmount.y < 0)
            {
                DescendSlope(ref moveAmount);
            }

            if (moveAmount.x != 0)
            {
                collisions.faceDir = (int)Mathf.Sign(moveAmount.x);
            }

            HorizontalCollisions(ref moveAmount);
            // The runaway check runs before the vertical pass, so its forced y of -0.1 is still
            // clamped by VerticalCollisions.
            CheckRunaway(ref moveAmount);

            if (moveAmount.y != 0)
            {
                VerticalCollisions(ref moveAmount);
            }

            transform.Translate(moveAmount);
        }

        /// <summary>
        /// Casts from the bottom or top edge, shifted by moveAmount.x to where the body will be
        /// after the horizontal move. Each hit shortens raysLength, so later rays only register
        /// closer surfaces. Returns whether any ray hit.
        /// </summary>
        private bool VerticalCollisions(ref Vector2 moveAmount, bool checkBelow = false)
        {
            var directionY = Mathf.Sign(moveAmount.y);
            bool hitSomething = false;

            // Downward rays are extended by currentFlyHeight; moving down 0.5 at height 2 casts
            // 2.5 + skinWidth.
            float raysLength = Mathf.Abs(moveAmount.y) + skinWidth + (directionY == -1 ? currentFlyHeight : 0);

            for (int i = 0; i < verticalRayCount; i++)
            {
                Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
                rayOrigin += Vector2.right * (verticalRaySpacing * i + moveAmount.x);
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, raysLength, collisionMask);

                Debug.DrawRay(rayOrigin, Vector2.up * directionY, Color.red);

                if (hit)
                {
                    hitSomething = true;
                    // With height 2, a hit at 2.3 + skinWidth gives (0.3) * -1 = -0.3, so the body
                    // moves down only 0.3. A hit at 1.5 + skinWidth gives +0.5, which pushes the
                    // body up to regain its height.
                    float correctedY = (hit.distance - skinWidth - (directionY == -1 ? currentFlyHeight : 0)) * directionY;
                    Log.DebugLog("currentFlyHeight {0}, moveAmount.y {1}, correctedY {2}", currentFlyHeight, moveAmount.y, correctedY);
                    moveAmount.y = correctedY;
                    raysLength = hit.distance;

                    float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                    collisions.slopeAngle = slopeAngle;
                    groundDistance = hit.distance;

                    if (collisions.climbingSlope)
                    {
                        // While climbing, x is recomputed from the clamped y so the move stays on
                        // the slope line.
                        moveAmount.x = moveAmount.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(moveAmount.x);
                    }

                    collisions.below = directionY == -1;
                    collisions.above = directionY == 1;
                }
            }

            // After a climb, a ray ahead at the new height checks for a change in slope. If the
            // angle differs, x stops where the new slope starts.
            if (collisions.climbingSlope)
            {
                float directionX = Mathf.Sign(moveAmount.x);
                raysLength = Mathf.Abs(moveAmount.x) + skinWidth;
                Vector2 rayOrigin = ((directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * moveAmount.y;
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, raysLength, collisionMask);

                if (hit)
                {
                    float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                    if (slopeAngle != collisions.slopeAngle)
                    {
                        moveAmount.x = (hit.distance - skinWidth) * directionX;
                        collisions.slopeAngle = slopeAngle;
                        collisions.slopeNormal = hit.normal;
                    }
                }
            }

            return hitSomething;
        }

        /// <summary>
        /// Turns a horizontal move into the same length along the slope. For x = 1 at 30°, y
        /// becomes 0.5 and x becomes 0.866. This is skipped when y already exceeds the climb
        /// amount, for example when rising faster.
        /// </summary>
        private void ClimbSlope(ref Vector2 moveAmount, float slopeAngle, Vector2 slopeNormal)
        {
            float moveDistanceX = Mathf.Abs(moveAmount.x);
            float climbAmountY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistanceX;

            if (moveAmount.y <= climbAmountY)
            {
                moveAmount.y = climbAmountY;
                moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistanceX * Mathf.Sign(moveAmount.x);
                collisions.below = true;
                collisions.climbingSlope = true;
                collisions.slopeAngle = slopeAngle;
                collisions.slopeNormal = slopeNormal;
            }
        }

        private void DescendSlope(ref Vector2 moveAmount)
        {
            RaycastHit2D maxSlopeHitLeft = Physics2D.Raycast(raycastOrigins.bottomLeft, Vector2.down, Mathf.Abs(moveAmount.y) + skinWidth, collisionMask);
            RaycastHit2D maxSlopeHitRight = Physics2D.Raycast(raycastOrigins.bottomRight, Vector2.down, Mathf.Abs(moveAmount.y) + skinWidth, collisionMask);

            // XOR on the two hits (implicit bool conversion) checks for too-steep slopes only when
            // exactly one bottom corner is over ground.
            if (maxSlopeHitLeft ^ maxSlopeHitRight)
            {
                SlideDownMaxSlope(maxSlopeHitLeft, ref moveAmount);
                SlideDownMaxSlope(maxSlopeHitRight, ref moveAmount);
            }

            if (!collisions.slidingDownMaxSlope)
            {
                float directionX = Mathf.Sign(moveAmount.x);
                // The ray comes from the trailing corner, so moving left casts from bottomRight.
                Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, -Vector2.up, Mathf.Infinity, collisionMask);

                if (hit)
                {
                    float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                    if (slopeAngle != 0 && slopeAngle <= maxSlopeAngle)
                    {
                        // A normal leaning the same way as the motion means the slope falls away
                        // in the direction of travel.
                        if (Mathf.Sign(hit.normal.x) == directionX)
                        {
                            // The gap left after skin and fly height must fit within the drop the
                            // slope makes over |x|; otherwise the body is airborne and is not
                            // pulled down.
                            if (hit.distance - skinWidth - currentFlyHeight <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x))
                            {
                                float moveDistanceX = Mathf.Abs(moveAmount.x);
                                float descendAmountY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistanceX;
                                moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistanceX * Mathf.Sign(moveAmount.x);
                                // At 45° with x = 1, x becomes 0.707 and y drops by a further
                                // 0.707.
                                moveAmount.y -= descendAmountY;

                                collisions.slopeAngle = slopeAngle;
                                collisions.descendingSlope = true;
                                collisions.below = true;
                                collisions.slopeNormal = hit.normal;
                            }
                        }
                    }
                }
            }
        }

        private void SlideDownMaxSlope(RaycastHit2D hit, ref Vector2 moveAmount)
        {
            if (hit)
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (slopeAngle > maxSlopeAngle)
                {
                    // The x push takes its sign from the side the normal faces.
                    moveAmount.x = Mathf.Sign(hit.normal.x) * (Mathf.Abs(moveAmount.y) - hit.distance) / Mathf.Tan(slopeAngle * Mathf.Deg2Rad);

                    collisions.slopeAngle = slopeAngle;
                    collisions.slidingDownMaxSlope = true;
                    collisions.slopeNormal = hit.normal;
                }
            }
        }

        /// <summary>
        /// Casts horizontalRayCount rays in faceDir, stepping up from the bottom corner. Only the
        /// lowest ray (i == 0) can start a slope climb; other hits clamp x to the wall.
        /// </summary>
        private void HorizontalCollisions(ref Vector2 moveAmount)
        {
            float directionX = collisions.faceDir;
            float rayLength = Mathf.Abs(moveAmount.x) + skinWidth;

            if (Mathf.Abs(moveAmount.x) < skinWidth)
            {
                // When nearly stationary the ray still reaches 0.19, so walls right beside the
                // body are still reported.
                rayLength = 0.19f;
            }

            for (int i = 0; i < horizontalRayCount; i++)
            {
                Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
                rayOrigin += Vector2.up * (horizontalRaySpacing * i);

                RaycastHit2D hit;

                hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

                Debug.DrawRay(rayOrigin, Vector2.right * directionX, Color.red);

                if (hit)
                {
                    if (hit.distance == 0)
                    {
                        // A zero distance means the ray starts inside a collider; skipping it
                        // keeps overlaps from zeroing the move.
                        continue;
                    }

                    float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

                    if (i == 0 && slopeAngle <= maxSlopeAngle)
                    {
                        if (collisions.descendingSlope)
                        {
                            collisions.descendingSlope = false;
                            // Switching from descending to climbing restores the original request,
                            // discarding the descent adjustment.
                            moveAmount = collisions.moveAmountOld;
                        }

                        float distanceToSlopeStart = 0;
                        if (slopeAngle != collisions.slopeAngleOld)
                        {
                            distanceToSlopeStart = hit.distance - skinWidth;
                            // On a new slope, only the part of the move past the slope's start is
                            // climbed. For x = 1 with a 0.3 gap, 0.7 is climbed and 0.3 is added
                            // back afterwards.
                            moveAmount.x -= distanceToSlopeStart * directionX;
                        }
                        ClimbSlope(ref moveAmount, slopeAngle, hit.normal);
                        moveAmount.x += distanceToSlopeStart * directionX;
                    }

                    // Walls and too-steep slopes clamp x to the hit distance and shorten later
                    // rays to it.
                    if (!collisions.climbingSlope || slopeAngle > maxSlopeAngle)
                    {
                        moveAmount.x = (hit.distance - skinWidth) * directionX;
                        rayLength = hit.distance;

                        if (collisions.climbingSlope)
                        {
                            // When a wall stops a climb, y is recalculated from the clamped x to
                            // stay on the slope.
                            moveAmount.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x);
                        }

                        collisions.left = directionX == -1;
                        collisions.right = directionX == 1;
                    }
                }
            }
        }

        private void CheckRunaway(ref Vector2 moveAmount)
        {
            float directionY = Mathf.Sign(moveAmount.y);
            Vector2 rayOrigin = raycastOrigins.bottomRight;

            // The ray has infinite length, so runaway geometry anywhere below the bottom-right
            // corner counts, however far down.
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, Mathf.Infinity, runawayCollisionMask);
            Debug.DrawRay(rayOrigin, Vector2.up * directionY, Color.red);

            if (hit)
            {
                canRun = true;
                moveAmount.y = -0.1f;
                // The height drops to 0 at once when a runaway appears. Without one, SmoothDamp
                // takes it back toward permittedHeight over about 0.3 seconds.
                currentFlyHeight = 0;
            }
            else
            {
                currentFlyHeight = Mathf.SmoothDamp(currentFlyHeight, permittedHeight, ref flyHeightSmoothing, accelerationTime);

                canRun = false;
            }
        }

        /// <summary>
        /// This is a value type held in a field, so the methods update it through the field
        /// directly rather than through copies.
        /// </summary>
        public struct CollisionInfo
        {
            public bool destructableAhead;
            public GameObject destructableObject;

            public bool above, below;
            public bool left, right;
            public bool runawayAbove;

            public bool climbingSlope;
            public bool descendingSlope;
            public bool slidingDownMaxSlope;

            public float slopeAngle, slopeAngleOld;
            public Vector2 slopeNormal;
            public Vector2 moveAmountOld;
            public int faceDir;
            public bool fallingThroughPlatform;

            /// <summary>
            /// faceDir and moveAmountOld are not cleared here; Move overwrites moveAmountOld
            /// itself.
            /// </summary>
            public void Reset()
            {
                runawayAbove = false;
                above = below = false;
                left = right = false;
                climbingSlope = false;
                descendingSlope = false;
                slidingDownMaxSlope = false;
                slopeNormal = Vector2.zero;

                slopeAngleOld = slopeAngle;
                slopeAngle = 0;
            }
        }
    }
}
