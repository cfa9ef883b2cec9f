/*
 * Moves a platform back and forth along its waypoints at Speed units per second, pausing WaitTime
 * seconds at each, and carries or pushes anything in PassengerMask that its rays touch. Each
 * Update refreshes the ray origins, computes this frame's step, then casts from the not-yet-moved
 * collider to plan for each passenger how far it goes and whether it moves before or after the
 * platform. Passengers move through their Controller2D, so they still collide with the world.
 * Velocity is exposed for Controller2D to read when it touches the platform.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformController : RaycastController {

    public float Speed = 1f;
    public float WaitTime = 1f;
    public LayerMask PassengerMask;

    public Vector3[] GlobalWaypoints;

    /* Units per second of the last frame's move; read by Controller2D on a hit */
    public Vector2 Velocity { get; private set; }

    /// <summary>
    /// Units per second covered in the last frame; set to 0 while waiting or when the frame has no
    /// elapsed time.
    /// </summary>
    private float currentMovementSpeed;
    /// <summary>
    /// Start of the current segment. GlobalWaypoints is reversed in place at the path's end, so the
    /// index counts along the current direction of travel.
    /// </summary>
    private int fromWaypointIndex;
    /// <summary>
    /// Progress along the current segment, from 0 to 1.
    /// </summary>
    private float percentBetweenWaypoints;
    /// <summary>
    /// Time.time until which the platform waits at the waypoint it just reached.
    /// </summary>
    private float nextMoveTime;
    /// <summary>
    /// Reused every frame; CalculatePassengerMovement clears it before filling it again.
    /// </summary>
    private readonly List<PassengerMovement> passengerMovement = new List<PassengerMovement>();
    /// <summary>
    /// Caches the Controller2D lookup for each passenger transform, including null results, so
    /// GetComponentInParent runs once per transform. Entries are only ever added.
    /// </summary>
    private readonly Dictionary<Transform, Controller2D> passengerControllers = new Dictionary<Transform, Controller2D>();

    private void Update() {
        // Origins must match the current position before the passenger rays are cast.
        UpdateRaycastOrigins();
        Vector3 velocity = CalculatePlatformMovement();
        // A step divided by the frame time, e.g. 0.05 over 0.02 s gives 2.5 units per second. A
        // zero frame time gives zero instead of dividing by zero.
        Velocity = Time.deltaTime > 0 ? (Vector2)velocity / Time.deltaTime : Vector2.zero;
        CalculatePassengerMovement(velocity);

        // Rising riders and things in the way move first, so the platform does not move into them.
        // Riders of a sinking or sideways platform move after it, so their own downward check does
        // not stop them on the platform's old top.
        MovePassengers(true);
        transform.position += velocity;
        MovePassengers(false);
    }

    private Vector3 CalculatePlatformMovement() {
        // A paused game (deltaTime 0) or a wait makes no progress, so the segment resumes where it
        // left off.
        if (IsPlatformWaiting() || Time.deltaTime <= 0) {
            currentMovementSpeed = 0;
            return Vector3.zero;
        }

        // Keeps the index within the array.
        fromWaypointIndex %= GlobalWaypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % GlobalWaypoints.Length;
        float distanceBetweenWaypoints = Vector3.Distance(GlobalWaypoints[fromWaypointIndex], GlobalWaypoints[toWaypointIndex]);
        // Example: Speed 2, a segment 4 long and a 0.5 s frame add 0.25. Clamping makes the last
        // step end exactly on the waypoint.
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints + Time.deltaTime * Speed / distanceBetweenWaypoints);
        Vector3 newPosition = Vector3.Lerp(GlobalWaypoints[fromWaypointIndex], GlobalWaypoints[toWaypointIndex], percentBetweenWaypoints);

        // Measured from the actual position to the new point on the path.
        currentMovementSpeed = Vector3.Distance(transform.position, newPosition) / Time.deltaTime;

        /* If waypoint is reached, wait there and head for the next one (back along the path at its end) */
        if (percentBetweenWaypoints >= 1) {
            percentBetweenWaypoints = 0;
            nextMoveTime = Time.time + WaitTime;
            fromWaypointIndex++;

            // With waypoints A, B, C, reaching C makes the index 2, which is at least Length - 1.
            // The index resets to 0 and the array becomes C, B, A, so the next segment runs C to
            // B.
            if (fromWaypointIndex >= GlobalWaypoints.Length - 1) {
                fromWaypointIndex = 0;
                System.Array.Reverse(GlobalWaypoints);
            }
        }

        // The offset is taken from the current transform position, so a platform moved by anything
        // else is pulled back onto its path.
        return newPosition - transform.position;
    }

    public bool IsPlatformWaiting() {
        return Time.time < nextMoveTime;
    }

    /// <summary>
    /// False while waiting or when the last frame produced no movement.
    /// </summary>
    public bool IsMoving() {
        return !IsPlatformWaiting() && currentMovementSpeed > 0;
    }

    public float GetCurrentMovingSpeed() {
        return currentMovementSpeed;
    }

    /// <summary>
    /// Runs only the passengers whose moveBeforePlatform flag matches the phase, so Update calls it
    /// once per phase.
    /// </summary>
    private void MovePassengers(bool beforeMovePlatform) {
        foreach (PassengerMovement passenger in passengerMovement) {
            if (passenger.moveBeforePlatform != beforeMovePlatform) {
                continue;
            }
            if (!passengerControllers.TryGetValue(passenger.transform, out Controller2D controller)) {
                controller = passenger.transform.GetComponentInParent<Controller2D>();
                passengerControllers[passenger.transform] = controller;
            }
            if (controller != null) {
                // This overload marks the move as platform-driven, so the passenger keeps its
                // facing and portals are ignored.
                controller.Move((Vector2)passenger.velocity, passenger.standingOnPlatform, false);
            }
        }
    }

    /// <summary>
    /// The movedPassengers set gives each transform at most one planned move per frame. Passes run
    /// vertical, then horizontal, then riders, so an earlier pass wins.
    /// </summary>
    private void CalculatePassengerMovement(Vector3 velocity) {
        HashSet<Transform> movedPassengers = new HashSet<Transform>();
        passengerMovement.Clear();
        // Mathf.Sign returns 1 for 0, so directionY is 1 for a purely horizontal step. That is why
        // the rider pass also tests velocity.y == 0.
        float directionX = Mathf.Sign(velocity.x);
        float directionY = Mathf.Sign(velocity.y);

        /* Vertically moving platform: lifts riders when rising, pushes what is below when sinking */
        if (velocity.y != 0) {
            // Origins sit skinWidth inside the collider, so the ray must reach the step plus the
            // skin.
            float rayLength = Mathf.Abs(velocity.y) + skinWidth;
            for (int i = 0; i < verticalRayCount; i++) {
                Vector2 rayOrigin = directionY == -1 ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
                rayOrigin += Vector2.right * (verticalRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, PassengerMask);
                // A zero distance means the ray started inside the passenger's collider, so that
                // hit is skipped.
                if (hit && hit.distance > 0 && movedPassengers.Add(hit.transform)) {
                    float pushX = directionY == 1 ? velocity.x : 0;
                    // The passenger moves only the part of the step that the gap does not absorb.
                    // Example: rising 0.1 with a hit at 0.04 and a 0.015 skin leaves a 0.025 gap,
                    // so pushY is 0.075 and the passenger ends flush on top.
                    float pushY = velocity.y - (hit.distance - skinWidth) * directionY;
                    passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, pushY), directionY == 1, true));
                }
            }
        }

        /* Horizontally moving platform: pushes what is beside it */
        if (velocity.x != 0) {
            float rayLength = Mathf.Abs(velocity.x) + skinWidth;
            for (int i = 0; i < horizontalRayCount; i++) {
                // Rays start from the side facing the movement.
                Vector2 rayOrigin = directionX == -1 ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
                rayOrigin += Vector2.up * (horizontalRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, PassengerMask);
                if (hit && hit.distance > 0 && movedPassengers.Add(hit.transform)) {
                    float pushX = velocity.x - (hit.distance - skinWidth) * directionX;
                    // The small downward y makes the passenger's Controller2D run its downward
                    // check, so a pushed passenger standing on ground keeps collisions.below.
                    passengerMovement.Add(new PassengerMovement(hit.transform, new Vector3(pushX, -skinWidth), false, true));
                }
            }
        }

        /* Riders on top of a platform sinking or moving sideways follow it */
        if (directionY == -1 || (velocity.y == 0 && velocity.x != 0)) {
            for (int i = 0; i < verticalRayCount; i++) {
                Vector2 rayOrigin = raycastOrigins.topLeft + Vector2.right * (verticalRaySpacing * i);
                // A ray of two skin widths from the inset top reaches just past the top surface,
                // so it finds only bodies resting on it.
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up, skinWidth * 2, PassengerMask);
                if (hit && hit.distance > 0 && movedPassengers.Add(hit.transform)) {
                    // Riders get the platform's full step and move after it.
                    passengerMovement.Add(new PassengerMovement(hit.transform, velocity, true, false));
                }
            }
        }
    }

    /// <summary>
    /// One passenger's planned move for this frame.
    /// </summary>
    struct PassengerMovement {
        public Transform transform;
        public Vector3 velocity;
        public bool standingOnPlatform;
        public bool moveBeforePlatform;

        public PassengerMovement(Transform _transform, Vector3 _velocity, bool _standingOnPlatform, bool _moveBeforePlatform) {
            transform = _transform;
            velocity = _velocity;
            standingOnPlatform = _standingOnPlatform;
            moveBeforePlatform = _moveBeforePlatform;
        }
    }
}
