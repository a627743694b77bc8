/*
 * Moves the knight's collider while keeping it out of solid geometry on collisionMask. Move is the
 * single entry point. It refreshes the ray origins and resets the collision record, then lets
 * DescendSlope adjust a downward move. It then clamps the move horizontally, then vertically, and
 * translates the transform. The collisions struct is the state these steps share and the result
 * callers read afterwards. Ray counts come from the base Start, so before it runs the collision
 * loops cast no rays.
 */
using MelteVan;
using UnityEngine;

/// <summary>
/// The knight's mover: Move clamps the wanted move by horizontal and vertical raycasts, climbs and descends
/// slopes up to maxSlopeAngle, slides down steeper ones, records what it touched in `collisions` and translates.
/// A horizontal ray hitting a breakable trap (Trap_Durability on the object or a parent) marks it ahead.
/// </summary>
public class Controller2D : RaycastController
{
    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;

        public bool climbingSlope;
        public bool descendingSlope;
        public bool slidingDownMaxSlope;

        public float slopeAngle, slopeAngleOld;
        public Vector2 slopeNormal;
        public Vector2 moveAmountOld;
        /// <summary>
        /// Reset does not clear this, so with a zero horizontal move the last facing stays and the
        /// horizontal rays still probe that side.
        /// </summary>
        public int faceDir;

        public GameObject platformBelowGO;
        public bool destructableAhead;
        public GameObject destructableObject;

        public void Reset()
        {
            above = below = false;
            left = right = false;
            climbingSlope = false;
            descendingSlope = false;
            slidingDownMaxSlope = false;
            slopeNormal = Vector2.zero;
            platformBelowGO = null;
            destructableAhead = false;
            destructableObject = null;

            // Keeps the previous call's angle so HorizontalCollisions can tell a newly met slope
            // from the one already being climbed.
            slopeAngleOld = slopeAngle;
            slopeAngle = 0;
        }
    }

    /// <summary>
    /// The incline in degrees (angle between hit normal and up). Slopes at or below it are climbed
    /// and descended; steeper ones block like walls and are slid down.
    /// </summary>
    public float maxSlopeAngle = 60f;

    public CollisionInfo collisions;

    [HideInInspector] public Vector2 playerInput;

    public override void Start()
    {
        base.Start();
        collisions.faceDir = 1;
    }

    public void Move(Vector2 moveAmount, Vector2 input)
    {
        UpdateRaycastOrigins();
        collisions.Reset();
        collisions.moveAmountOld = moveAmount;
        playerInput = input;

        if (moveAmount.y < 0)
        {
            // Only a downward move can follow a slope down or slide, and DescendSlope may rewrite
            // both components before the collision passes.
            DescendSlope(ref moveAmount);
        }

        if (moveAmount.x != 0)
        {
            collisions.faceDir = (int)Mathf.Sign(moveAmount.x);
        }

        // Horizontal runs first because the vertical rays are shifted by the clamped x, and on a
        // slope they may shorten x again.
        HorizontalCollisions(ref moveAmount);

        if (moveAmount.y != 0)
        {
            VerticalCollisions(ref moveAmount);
        }

        transform.Translate(moveAmount);
    }

    #region Collisions

    private void HorizontalCollisions(ref Vector2 moveAmount)
    {
        float directionX = collisions.faceDir;
        // At least two skin widths, so a standing knight still detects a touching wall: x = 0.1
        // gives 0.115, and x = 0 gives 0.03.
        float rayLength = Mathf.Max(Mathf.Abs(moveAmount.x), skinWidth) + skinWidth;

        for (int i = 0; i < horizontalRayCount; i++)
        {
            Vector2 rayOrigin = directionX == -1 ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            // Rays rise from the bottom corner on the facing side; ray 0 is the lowest and alone
            // decides slope climbing.
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            // A zero distance means the ray starts inside a collider, which is ignored rather than
            // treated as a wall.
            if (!hit || hit.distance == 0)
            {
                continue;
            }

            CheckDestructable(hit);

            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
            if (i == 0 && slopeAngle <= maxSlopeAngle)
            {
                // Meeting a climbable slope while descending restores the unmodified move, so the
                // climb starts from it.
                if (collisions.descendingSlope)
                {
                    collisions.descendingSlope = false;
                    moveAmount = collisions.moveAmountOld;
                }

                float distanceToSlopeStart = 0;
                // On a new slope the gap before it is walked flat: it is taken out before
                // ClimbSlope and added back after. A hit at 0.065 with skin 0.015 leaves 0.05
                // walked flat and only the rest turned into climbing.
                if (slopeAngle != collisions.slopeAngleOld)
                {
                    distanceToSlopeStart = hit.distance - skinWidth;
                    moveAmount.x -= distanceToSlopeStart * directionX;
                }

                ClimbSlope(ref moveAmount, slopeAngle, hit.normal);
                moveAmount.x += distanceToSlopeStart * directionX;
            }

            // A wall or too steep slope stops x at the hit and shortens the ray, so later rays
            // only accept nearer hits.
            if (!collisions.climbingSlope || slopeAngle > maxSlopeAngle)
            {
                moveAmount.x = (hit.distance - skinWidth) * directionX;
                rayLength = hit.distance;

                if (collisions.climbingSlope)
                {
                    // Keeps the knight on the slope after x is cut: y = tan(angle) * |x|, so 45
                    // degrees and x = 0.05 give y = 0.05.
                    moveAmount.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x);
                }

                collisions.left = directionX == -1;
                collisions.right = directionX == 1;
            }
        }
    }

    private void VerticalCollisions(ref Vector2 moveAmount)
    {
        float directionY = Mathf.Sign(moveAmount.y);
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;

        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = directionY == -1 ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
            // Shifted by the already clamped x, so the rays test where the body will be after the
            // horizontal move.
            rayOrigin += Vector2.right * (verticalRaySpacing * i + moveAmount.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, collisionMask);

            if (!hit)
            {
                continue;
            }

            moveAmount.y = (hit.distance - skinWidth) * directionY;
            rayLength = hit.distance;

            if (collisions.climbingSlope)
            {
                // A ceiling cut y while climbing, so x shrinks to match, x = y / tan(angle),
                // keeping the move on the slope line.
                moveAmount.x = moveAmount.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(moveAmount.x);
            }

            collisions.below = directionY == -1;
            collisions.above = directionY == 1;
            if (collisions.below)
            {
                collisions.platformBelowGO = hit.collider.gameObject;
            }
        }

        // While climbing, a horizontal ray from the new height looks for a change of slope within
        // this move. A different angle stops x at that slope's start and records its angle and
        // normal.
        if (collisions.climbingSlope)
        {
            float directionX = Mathf.Sign(moveAmount.x);
            rayLength = Mathf.Abs(moveAmount.x) + skinWidth;
            Vector2 rayOrigin = (directionX == -1 ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * moveAmount.y;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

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
    }

    private void CheckDestructable(RaycastHit2D hit)
    {
        // The trap component may sit on the hit object or any parent. Only an enabled one with
        // durability left counts, and the last such hit in the ray loop is the one kept.
        var durability = hit.collider.GetComponentInParent<Trap_Durability>();
        if (durability != null && durability.enabled && durability.durability > 0)
        {
            collisions.destructableAhead = true;
            collisions.destructableObject = durability.gameObject;
        }
    }

    #endregion

    #region Slopes

    private void ClimbSlope(ref Vector2 moveAmount, float slopeAngle, Vector2 slopeNormal)
    {
        float moveDistance = Mathf.Abs(moveAmount.x);
        // Turns the horizontal distance into the same distance along the slope: at 30 degrees, x =
        // 0.1 becomes y = 0.05 and x = 0.0866. This is skipped when y already rises faster, so a
        // jump up a slope keeps its own y.
        float climbAmountY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;

        if (moveAmount.y <= climbAmountY)
        {
            moveAmount.y = climbAmountY;
            moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(moveAmount.x);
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
        // Exactly one bottom corner hitting ground within this fall starts the steep-slide check.
        // The hit that missed returns at once in SlideDownMaxSlope.
        if (maxSlopeHitLeft ^ maxSlopeHitRight)
        {
            SlideDownMaxSlope(maxSlopeHitLeft, ref moveAmount);
            SlideDownMaxSlope(maxSlopeHitRight, ref moveAmount);
        }

        if (collisions.slidingDownMaxSlope)
        {
            return;
        }

        float directionX = Mathf.Sign(moveAmount.x);
        // Casts from the trailing corner, the one nearer a slope that falls away in the moving
        // direction.
        Vector2 rayOrigin = directionX == -1 ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, Mathf.Infinity, collisionMask);
        if (!hit)
        {
            return;
        }

        float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
        // Accepted when the slope is neither flat nor too steep, its normal leans in the moving
        // direction, and the gap to it is no more than the drop over this move. At 45 degrees and
        // |x| = 0.1, a gap up to 0.1 passes.
        if (slopeAngle != 0 && slopeAngle <= maxSlopeAngle && Mathf.Sign(hit.normal.x) == directionX &&
            hit.distance - skinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x))
        {
            float moveDistance = Mathf.Abs(moveAmount.x);
            float descendAmountY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;
            moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(moveAmount.x);
            // The slope's drop is added to the existing downward y, and VerticalCollisions then
            // clamps it to the surface.
            moveAmount.y -= descendAmountY;

            collisions.slopeAngle = slopeAngle;
            collisions.descendingSlope = true;
            collisions.below = true;
            collisions.slopeNormal = hit.normal;
            collisions.platformBelowGO = hit.collider.gameObject;
        }
    }

    private void SlideDownMaxSlope(RaycastHit2D hit, ref Vector2 moveAmount)
    {
        if (!hit)
        {
            return;
        }

        float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
        if (slopeAngle > maxSlopeAngle)
        {
            // x is replaced, not added to, and points down the slope. With y = -0.2, a hit at 0.05
            // and 70 degrees (tan about 2.75), |x| = 0.15 / 2.75, about 0.055.
            moveAmount.x = Mathf.Sign(hit.normal.x) * (Mathf.Abs(moveAmount.y) - hit.distance) / Mathf.Tan(slopeAngle * Mathf.Deg2Rad);

            collisions.slopeAngle = slopeAngle;
            collisions.slidingDownMaxSlope = true;
            collisions.slopeNormal = hit.normal;
        }
    }

    #endregion
}
