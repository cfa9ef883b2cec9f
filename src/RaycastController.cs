/*
 * Base for box-collider bodies that probe their surroundings with rays. It spreads rays about 0.25
 * units apart along each side of the collider shrunk by skinWidth, and stores the four corner
 * origins. Subclasses call UpdateRaycastOrigins before casting each frame and CalculateRaySpacing
 * after the collider's size changes.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class RaycastController : MonoBehaviour {

    /// <summary>
    /// Rays start this far inside the collider, so a body flush against a surface still hits it at
    /// a distance greater than zero.
    /// </summary>
    public const float skinWidth = .015f;
    private const float distanceBetweenRays = .25f;

    public LayerMask collisionMask;

    [HideInInspector] public int horizontalRayCount;
    [HideInInspector] public int verticalRayCount;
    [HideInInspector] public float horizontalRaySpacing;
    [HideInInspector] public float verticalRaySpacing;
    [HideInInspector] public RaycastOrigins raycastOrigins;

    protected BoxCollider2D boxCollider;

    /// <summary>
    /// Runs before any Start, so the collider is available when the spacing is first computed.
    /// </summary>
    private void Awake() {
        boxCollider = GetComponent<BoxCollider2D>();
    }

    protected virtual void Start() {
        CalculateRaySpacing();
        UpdateRaycastOrigins();
    }

    /* The collider's bounds shrunk by the skin width on every side */
    private Bounds SkinBounds() {
        Bounds bounds = boxCollider.bounds;
        bounds.Expand(skinWidth * -2);
        return bounds;
    }

    public void UpdateRaycastOrigins() {
        Bounds bounds = SkinBounds();
        raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
        raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
        raycastOrigins.topLeft = new Vector2(bounds.min.x, bounds.max.y);
        raycastOrigins.topRight = new Vector2(bounds.max.x, bounds.max.y);
    }

    public void CalculateRaySpacing() {
        Bounds bounds = SkinBounds();
        // Example: a shrunk height of 1.0 gives RoundToInt(4) = 4 rays spaced 1/3 apart. A tiny
        // collider still gets 2 rays, so the divisor below is at least 1.
        horizontalRayCount = Mathf.Max(2, Mathf.RoundToInt(bounds.size.y / distanceBetweenRays));
        verticalRayCount = Mathf.Max(2, Mathf.RoundToInt(bounds.size.x / distanceBetweenRays));
        horizontalRaySpacing = bounds.size.y / (horizontalRayCount - 1);
        verticalRaySpacing = bounds.size.x / (verticalRayCount - 1);
    }

    public struct RaycastOrigins {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }
}
