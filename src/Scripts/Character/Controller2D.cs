/*
 * Moves a box-collider body by a requested step and resolves collisions with rays. A downward step
 * may first become a descent or slide along a slope. The step is then clipped horizontally,
 * climbing slopes up to maxSlopeAngle, and vertically, before it is applied. Each call clears and
 * refills most of collisions, which callers read afterwards for ground, walls, slopes, moving
 * platforms, portals and destroyable objects. PlatformController moves riders through the
 * three-argument overload, which marks the move as platform-driven.
 */
using UnityEngine;

public class Controller2D : RaycastController {

    public float maxSlopeAngle = 60f;

    /// <summary>
    /// Result of the last Move; read after calling it.
    /// </summary>
    [HideInInspector] public CollisionInfo collisions;

    /// <summary>
    /// Per-move state, reset at the start of each Move; Blocks reads movedByPlatform to ignore
    /// portals.
    /// </summary>
    private bool movedByPlatform;
    private bool climbingSlope;
    private bool descendingSlope;
    private float slopeAngle;

    protected override void Start() {
        base.Start();
        // Gives horizontal probing a direction (right) before any sideways movement.
        collisions.faceDir = 1;
    }

    /* Called after the collider was resized (PlayerDash) */
    public void CalculateNewCollider2D() {
        CalculateRaySpacing();
        UpdateRaycastOrigins();
    }

    /* Moved by a platform or a moving wall, not by the controller's owner */
    public void Move(Vector2 moveAmount, bool standingOnPlatform, bool slidingOnWall) {
        Move(moveAmount, Vector2.zero, standingOnPlatform, slidingOnWall, true);
    }

    public void Move(Vector2 moveAmount, Vector2 input, bool standingOnPlatform = false, bool slidingOnWall = false, bool movedByPlatform = false) {
        UpdateRaycastOrigins();
        collisions.Reset();
        climbingSlope = descendingSlope = false;
        slopeAngle = 0;
        this.movedByPlatform = movedByPlatform;
        // Kept so a step altered by DescendSlope can be restored when a rising slope is met in the
        // same move.
        Vector2 requested = moveAmount;

        if (slidingOnWall) {
            collisions.onMovingWall = true;
            // The wall's speed as step over frame time; it stays zero when no time has passed.
            collisions.movingPlatformVelocity = Time.deltaTime > 0 ? moveAmount / Time.deltaTime : Vector2.zero;
        }
        // Only downward steps look for a slope underneath.
        if (moveAmount.y < 0) {
            DescendSlope(ref moveAmount);
        }
        // Platform-driven moves do not turn the body around.
        if (moveAmount.x != 0 && !movedByPlatform) {
            collisions.faceDir = (int)Mathf.Sign(moveAmount.x);
        }

        // Runs even when x is 0, probing two skin widths in the facing direction, so a touching
        // wall is still reported.
        HorizontalCollisions(ref moveAmount, requested);
        if (moveAmount.y != 0 && !collisions.onTeleport) {
            VerticalCollisions(ref moveAmount);
        }
        /* A portal has already put the player at its other end */
        if (collisions.onTeleport) {
            // The body is not moved again and the ground and destroyable bookkeeping below is
            // skipped.
            return;
        }

        transform.position += (Vector3)moveAmount;

        // A rider counts as grounded even if its own rays missed the platform.
        if (standingOnPlatform) {
            collisions.below = true;
        }
        if (collisions.destroyableObject != null) {
            collisions.hitPosition = transform.position;
        }
    }

    private void HorizontalCollisions(ref Vector2 moveAmount, Vector2 requested) {
        // With no horizontal step, rays point the way the body faces.
        float directionX = moveAmount.x != 0 ? Mathf.Sign(moveAmount.x) : (collisions.faceDir == -1 ? -1 : 1);
        // Example: a 0.1 step gives 0.115; a zero step still gives 0.03 so contact can be
        // detected.
        float rayLength = Mathf.Max(Mathf.Abs(moveAmount.x), skinWidth) + skinWidth;

        for (int i = 0; i < horizontalRayCount && !collisions.onTeleport; i++) {
            Vector2 rayOrigin = directionX == -1 ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);
            if (!hit || !Blocks(hit, false)) {
                continue;
            }

            // 0 degrees is flat ground and 90 a vertical wall.
            float angle = Vector2.Angle(hit.normal, Vector2.up);
            // Only the lowest ray, from the bottom corner, can start a climb.
            if (i == 0 && angle <= maxSlopeAngle) {
                if (descendingSlope) {
                    descendingSlope = false;
                    // A V-shaped dip: the descent is dropped and the original step climbs the new
                    // slope instead.
                    moveAmount = requested;
                }
                ClimbSlope(ref moveAmount, hit, angle, directionX);
            }

            // A slope being climbed is not a wall unless a ray meets something steeper than
            // maxSlopeAngle.
            if (!climbingSlope || angle > maxSlopeAngle) {
                moveAmount.x = (hit.distance - skinWidth) * directionX;
                // Shortening the ray makes later rays report only nearer obstacles, so the closest
                // hit sets the step.
                rayLength = hit.distance;
                if (climbingSlope) {
                    // Keeps the body on the slope after x was clipped: y = tan(angle) * |x|.
                    moveAmount.y = Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x);
                }
                collisions.left = directionX == -1;
                collisions.right = directionX == 1;
                collisions.onWall = true;
                collisions.wallDir = (int)directionX;
            }
        }
    }

    private void VerticalCollisions(ref Vector2 moveAmount) {
        float directionY = Mathf.Sign(moveAmount.y);
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;

        for (int i = 0; i < verticalRayCount && !collisions.onTeleport; i++) {
            Vector2 rayOrigin = directionY == -1 ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
            // Offset by the horizontal step, so rays are cast from where the body will be after
            // moving sideways.
            rayOrigin += Vector2.right * (verticalRaySpacing * i + moveAmount.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, collisionMask);
            if (!hit || !Blocks(hit, directionY == 1)) {
                continue;
            }

            moveAmount.y = (hit.distance - skinWidth) * directionY;
            rayLength = hit.distance;
            if (climbingSlope) {
                // Hitting a ceiling while climbing also shortens x to stay on the slope; at 45
                // degrees, y clipped to 0.05 gives x 0.05.
                moveAmount.x = moveAmount.y / Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(moveAmount.x);
            }
            // OR-ed, so any single ray sets the flag for the whole move.
            collisions.below |= directionY == -1;
            collisions.above |= directionY == 1;
        }
    }

    /* Walks to the foot of the slope, then turns the rest of the step into movement along it */
    private void ClimbSlope(ref Vector2 moveAmount, RaycastHit2D hit, float angle, float directionX) {
        // Example: step 0.5, slope 0.2 away at 30 degrees: toSlope 0.2 and along 0.3, so climbY
        // 0.15 and x about 0.2 + 0.26 = 0.46.
        float toSlope = Mathf.Min(hit.distance - skinWidth, Mathf.Abs(moveAmount.x));
        float along = Mathf.Abs(moveAmount.x) - toSlope;
        float climbY = Mathf.Sin(angle * Mathf.Deg2Rad) * along;
        // An upward step already larger than the climb, such as a jump, is left as it is.
        if (moveAmount.y > climbY) {
            return; // jumping off the slope
        }
        moveAmount = new Vector2((toSlope + Mathf.Cos(angle * Mathf.Deg2Rad) * along) * directionX, climbY);
        climbingSlope = true;
        slopeAngle = angle;
        collisions.below = true;
        collisions.slopeNormal = hit.normal;
    }

    private void DescendSlope(ref Vector2 moveAmount) {
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;
        RaycastHit2D hitLeft = Physics2D.Raycast(raycastOrigins.bottomLeft, Vector2.down, rayLength, collisionMask);
        RaycastHit2D hitRight = Physics2D.Raycast(raycastOrigins.bottomRight, Vector2.down, rayLength, collisionMask);
        // Only one bottom corner finding ground within the step suggests the edge of a steep
        // slope.
        if (hitLeft ^ hitRight) {
            SlideDownMaxSlope(hitLeft ? hitLeft : hitRight, ref moveAmount);
        }
        // A slide or a step with no sideways part skips the normal descent.
        if (collisions.slidingDownMaxSlope || moveAmount.x == 0) {
            return;
        }

        float directionX = Mathf.Sign(moveAmount.x);
        // The trailing corner is cast from, since it is the one over the downhill surface.
        Vector2 rayOrigin = directionX == -1 ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, Mathf.Infinity, collisionMask);
        if (!hit || hit.distance == 0) {
            return;
        }
        float angle = Vector2.Angle(hit.normal, Vector2.up);
        float distance = Mathf.Abs(moveAmount.x);
        // Skips flat ground, slopes too steep, slopes rising in the direction of travel, and
        // ground lower than the slope would drop over this step (tan 30 degrees times 0.2 is about
        // 0.115; ground 0.2 below means the body is in the air).
        if (angle == 0 || angle > maxSlopeAngle || Mathf.Sign(hit.normal.x) != directionX
            || hit.distance - skinWidth > Mathf.Tan(angle * Mathf.Deg2Rad) * distance) {
            return;
        }
        moveAmount.x = Mathf.Cos(angle * Mathf.Deg2Rad) * distance * directionX;
        // Example: 0.2 sideways on 30 degrees gives x about 0.173 and lowers y by a further 0.1,
        // keeping the original fall.
        moveAmount.y -= Mathf.Sin(angle * Mathf.Deg2Rad) * distance;
        descendingSlope = true;
        slopeAngle = angle;
        collisions.below = true;
        collisions.slopeNormal = hit.normal;
    }

    private void SlideDownMaxSlope(RaycastHit2D hit, ref Vector2 moveAmount) {
        float angle = Vector2.Angle(hit.normal, Vector2.up);
        // Acts only on slopes steeper than maxSlopeAngle but short of vertical.
        if (hit.distance == 0 || angle <= maxSlopeAngle || angle >= 90) {
            return;
        }
        // Pushes the body downhill; falling 0.5 with ground 0.1 below on a slope with tan 2 gives
        // x = 0.4 / 2 = 0.2 toward the lower side.
        moveAmount.x = Mathf.Sign(hit.normal.x) * (Mathf.Abs(moveAmount.y) - hit.distance) / Mathf.Tan(angle * Mathf.Deg2Rad);
        slopeAngle = angle;
        collisions.slidingDownMaxSlope = true;
        collisions.slopeNormal = hit.normal;
    }

    /* Notes what a ray touched; false when the hit does not stop the move */
    private bool Blocks(RaycastHit2D hit, bool headHit) {
        // The ray began inside this collider; it is flagged and not treated as an obstacle.
        if (hit.distance == 0) {
            collisions.insidePlatform = true;
            return false;
        }
        Portal portal = hit.collider.GetComponent<Portal>();
        // Portals are checked first, and platform-driven moves never use them; a teleport ends
        // both collision loops.
        if (portal != null && !movedByPlatform && portal.DoTeleport()) {
            collisions.onTeleport = true;
            return false;
        }
        IDestroyable destroyable = hit.collider.GetComponent<IDestroyable>();
        if (destroyable != null) {
            // Recorded but still blocking.
            collisions.destroyableObject = destroyable;
        }
        PlatformController platform = hit.collider.GetComponent<PlatformController>();
        if (platform != null) {
            collisions.movingPlatformVelocity = platform.Velocity;
            // Velocity is taken on any hit, but hitMovingPlatform only from upward rays.
            collisions.hitMovingPlatform |= headHit;
        }
        return true;
    }

    public struct CollisionInfo {
        public bool above, below, left, right;
        public bool onWall, onMovingWall, slidingDownMaxSlope;
        public bool hitMovingPlatform, insidePlatform, onTeleport;
        public int faceDir, wallDir;
        /// <summary>
        /// movingPlatformVelocity is not cleared by Reset, so it keeps the last platform or wall
        /// speed until a new hit or wall slide overwrites it.
        /// </summary>
        public Vector2 slopeNormal, movingPlatformVelocity;
        public IDestroyable destroyableObject;
        public Vector3 hitPosition;

        /* Cleared on each move; faceDir, wallDir and the moving wall's state stay until their owners change them */
        public void Reset() {
            above = below = left = right = false;
            onWall = slidingDownMaxSlope = hitMovingPlatform = insidePlatform = onTeleport = false;
            slopeNormal = Vector2.zero;
            destroyableObject = null;
            hitPosition = Vector3.zero;
        }
    }
}
