using UnityEngine;

/* An enemy or a handle going along its waypoints, stopping at each one */
public class MovingObject : MonoBehaviour {

    public float Speed = 1f;
    public float WaitTime = 1f;

    public Vector3[] GlobalWaypoints;

    private Vector2 velocity;
    private int fromWaypointIndex;
    private float percentBetweenWaypoints;
    private float nextMoveTime;

    private void Update() {
        Vector3 move = CalculateMovement();
        velocity = Time.deltaTime > 0 ? (Vector2)move / Time.deltaTime : Vector2.zero;
        transform.position += move;
    }

    private Vector3 CalculateMovement() {
        if (!IsPlatformMoving() || IsEnemyStopped()) {
            return Vector3.zero;
        }

        fromWaypointIndex %= GlobalWaypoints.Length;
        int toWaypointIndex = (fromWaypointIndex + 1) % GlobalWaypoints.Length;
        float distanceBetweenWaypoints = Vector3.Distance(GlobalWaypoints[fromWaypointIndex], GlobalWaypoints[toWaypointIndex]);
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints + Time.deltaTime * Speed / distanceBetweenWaypoints);
        Vector3 newPosition = Vector3.Lerp(GlobalWaypoints[fromWaypointIndex], GlobalWaypoints[toWaypointIndex], percentBetweenWaypoints);

        /* If waypoint is reached, stop there and head for the next one (back along the path at its end) */
        if (percentBetweenWaypoints >= 1) {
            percentBetweenWaypoints = 0;
            nextMoveTime = Time.time + WaitTime;
            fromWaypointIndex++;

            if (fromWaypointIndex >= GlobalWaypoints.Length - 1) {
                fromWaypointIndex = 0;
                System.Array.Reverse(GlobalWaypoints);
            }
        }

        return newPosition - transform.position;
    }

    /* Whether it has a path to go along at all */
    public bool IsPlatformMoving() {
        return GlobalWaypoints != null && GlobalWaypoints.Length > 1;
    }

    public bool IsEnemyStopped() {
        return Time.time < nextMoveTime;
    }

    public Vector2 GetVelocity() {
        return velocity;
    }
}
