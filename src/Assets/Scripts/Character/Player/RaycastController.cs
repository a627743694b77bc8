/*
 * Supplies the ray layout for the raycast movers. Awake caches the BoxCollider2D, and Start
 * derives ray counts and spacing once from its current size. Subclasses call UpdateRaycastOrigins
 * before casting to get the corners of the shrunk bounds. After the collider is resized,
 * CalculateRaySpacing must run again for the rays to span it.
 */
using UnityEngine;

/// <summary>
/// Base of the raycast movers (Controller2D, FlyController2D): rays start from the BoxCollider2D's bounds shrunk
/// by skinWidth, spread dstBetweenRays apart, and are cast against collisionMask.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class RaycastController : MonoBehaviour
{
    public struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    /// <summary>
    /// Rays start this far inside the collider, so a ray starting at contact still has length;
    /// Controller2D adds it to ray lengths and subtracts it from hit distances.
    /// </summary>
    public const float skinWidth = .015f;

    public LayerMask collisionMask;

    [HideInInspector] public float dstBetweenRays = .25f;
    [HideInInspector] public int horizontalRayCount;
    [HideInInspector] public int verticalRayCount;
    [HideInInspector] public float horizontalRaySpacing;
    [HideInInspector] public float verticalRaySpacing;
    [HideInInspector] public BoxCollider2D boxCollider;
    [HideInInspector] public RaycastOrigins raycastOrigins;

    public virtual void Awake()
    {
        boxCollider = GetComponent<BoxCollider2D>();
    }

    public virtual void Start()
    {
        CalculateRaySpacing();
    }

    public void UpdateRaycastOrigins()
    {
        Bounds bounds = ShrunkBounds();

        raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
        raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
        raycastOrigins.topLeft = new Vector2(bounds.min.x, bounds.max.y);
        raycastOrigins.topRight = new Vector2(bounds.max.x, bounds.max.y);
    }

    public void CalculateRaySpacing()
    {
        Bounds bounds = ShrunkBounds();

        // A shrunk height of 1.97 gives round(7.88) = 8 rays spaced 1.97 / 7, about 0.28. The
        // minimum of 2 puts a ray on each edge and keeps count - 1 above zero.
        horizontalRayCount = Mathf.Max(2, Mathf.RoundToInt(bounds.size.y / dstBetweenRays));
        verticalRayCount = Mathf.Max(2, Mathf.RoundToInt(bounds.size.x / dstBetweenRays));

        horizontalRaySpacing = bounds.size.y / (horizontalRayCount - 1);
        verticalRaySpacing = bounds.size.x / (verticalRayCount - 1);
    }

    private Bounds ShrunkBounds()
    {
        // Fetched here as well, so the bounds can be computed even when this runs before Awake.
        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider2D>();
        }

        Bounds bounds = boxCollider.bounds;
        bounds.Expand(skinWidth * -2);
        return bounds;
    }
}
