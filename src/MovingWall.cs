/*
 * Moves a wall back and forth along GlobalWaypoints and carries the player when the wall presses
 * against them from the side. Each Update refreshes the ray origins, works out this frame's
 * displacement, and casts horizontal rays from both sides to find a passenger and its push. It
 * then moves the player either before or after translating the wall. Only the last hit's
 * PassengerMovement is kept, and MovePassengers always moves Player.Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Com.LuisPedroFonseca.ProCamera2D;

public class MovingWall : RaycastController {

    public float Speed = 1f;
    public float WaitTime = 1f;
    public LayerMask PassengerMask;

    /// <summary>
    /// World positions visited in order; the array is reversed in place at each end, so the wall
    /// goes back and forth.
    /// </summary>
    public Vector3[] GlobalWaypoints;

    private float currentMovementSpeed;
    private int fromWaypointIndex;
    private float percentBetweenWaypoints;
    private float nextMoveTime;
    private bool playerIsOnWall;
    private PassengerMovement playerMovement;

    private void Update() {
        UpdateRaycastOrigins();
        Vector3 velocity = CalculatePlatformMovement();
        CalculatePassengerMovement(velocity);

        if (playerIsOnWall) {
            MovePassengers(true);
        }

        transform.Translate(velocity);

        if (playerIsOnWall) {
            MovePassengers(false);
        }
    }

    private void MovePassengers(bool beforeMovePlatform) {
        if (playerMovement.moveBeforePlatform == beforeMovePlatform) {
            Player.Instance.controller.Move((Vector2)playerMovement.velocity, false, playerMovement.slidingOnWall);
        }
    }

    private Vector3 CalculatePlatformMovement() {
        if (IsPlatformWaiting()) {
            return Vector3.zero;
        }

        fromWaypointIndex %= GlobalWaypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % GlobalWaypoints.Length;
        float distanceBetweenWaypoints = Vector3.Distance(GlobalWaypoints[fromWaypointIndex], GlobalWaypoints[toWaypointIndex]);
        // Progress advances at Speed units of path per second, so waypoints 4 units apart take 4
        // seconds at Speed 1.
        percentBetweenWaypoints += Time.deltaTime * Speed / distanceBetweenWaypoints;
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints);
        Vector3 newPosition = Vector3.Lerp(GlobalWaypoints[fromWaypointIndex], GlobalWaypoints[toWaypointIndex], percentBetweenWaypoints);

        currentMovementSpeed = Vector3.Distance(transform.position, newPosition) / Time.deltaTime;

        /* If waypoint is reached, do the following */
        if (percentBetweenWaypoints >= 1) {
            percentBetweenWaypoints = 0;
            nextMoveTime = Time.time + WaitTime;
            fromWaypointIndex++;

            // With waypoints A, B, C: reaching B sets the index to 1 and the wall goes on to C;
            // reaching C sets it to 2, which resets it to 0 and reverses the array, so the next
            // leg runs from C to B.
            if (fromWaypointIndex >= GlobalWaypoints.Length - 1) {
                fromWaypointIndex = 0;
                System.Array.Reverse(GlobalWaypoints); 
            }
        }

        // Returns a displacement from the current position rather than a position, and Update
        // passes it to Translate.
        return newPosition - transform.position;
    }

    public bool IsPlatformWaiting() {
        return Time.time < nextMoveTime;
    }

    private void CalculatePassengerMovement(Vector3 velocity) {
        HashSet<Transform> movedPassengers = new HashSet<Transform>();
        float directionX = Mathf.Sign(velocity.x);
        playerIsOnWall = false;

        /* Horizontally moving a platform */
        float rayLength = Mathf.Abs(velocity.x) + skinWidth;

        // A nearly still wall still probes 0.03 units, so a player touching it stays detected.
        if (Mathf.Abs(velocity.x) < skinWidth) {
            rayLength = 0.03f;
        }

        for (int i = 0; i < horizontalRayCount; i++) {
            Vector2 rayOrigin = raycastOrigins.bottomLeft;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);

            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.left, rayLength, PassengerMask);
            if (hit) {
                Debug.DrawRay(rayOrigin, Vector2.left, Color.green);
                if (!movedPassengers.Contains(hit.transform)) {
                    movedPassengers.Add(hit.transform);
                }
                // The push is the frame's movement minus the gap already closed: a velocity.x of
                // -0.1 with a 0.04 gap beyond the skin gives -0.06.
                float pushX = (velocity.x - (hit.distance - skinWidth) * directionX);
                playerIsOnWall = true;
                // A passenger on the left side moves first only when the wall moves left into it,
                // so the player is moved before the wall advances.
                playerMovement = new PassengerMovement(hit.transform, new Vector3(pushX, 0), true, directionX == -1);
            } else {
                Debug.DrawRay(rayOrigin, Vector2.left, Color.blue);
            }

            rayOrigin = raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);

            hit = Physics2D.Raycast(rayOrigin, Vector2.right, rayLength, PassengerMask);
            Debug.DrawRay(rayOrigin, Vector2.right, Color.cyan);
            if (hit && !movedPassengers.Contains(hit.transform)) {
                movedPassengers.Add(hit.transform);
                float pushX = (velocity.x - (hit.distance - skinWidth) * directionX);
                playerMovement = new PassengerMovement(hit.transform, new Vector3(pushX, 0), true, directionX == 1);
                playerIsOnWall = true;
            }
        }

        // When no ray hits this frame, the player's onMovingWall flag is cleared.
        if (!playerIsOnWall && Player.Instance.controller.collisions.onMovingWall) {
            Player.Instance.controller.collisions.onMovingWall = false;
        }
    }

    struct PassengerMovement {
        public Transform transform;
        public Vector3 velocity;
        public bool slidingOnWall;
        public bool moveBeforePlatform;

        public PassengerMovement(Transform _transform, Vector3 _velocity, bool _slidingOnWall, bool _moveBeforePlatform) {
            transform = _transform;
            velocity = _velocity;
            slidingOnWall = _slidingOnWall;
            moveBeforePlatform = _moveBeforePlatform;
        }
    }
}
