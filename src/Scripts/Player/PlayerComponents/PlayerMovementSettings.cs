/*
 * Editor-created asset (Create > Player > Player Movement) holding movement numbers. PlayerJump
 * derives its jump speeds from timeToJumpApex and minJumpHeight, and the glide's speed run clamps
 * to 1.5 × moveSpeed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerMovement", menuName = "Player/Player Movement", order = 1)]
public class PlayerMovementSettings : ScriptableObject {
    public float moveSpeed = 5f;
    public float maxJumpHeight = 2.2f;
    public float minJumpHeight = 0.3f;
    public float timeToJumpApex = 0.5f;
    public float jumpMoveSpeed = 7f;
    public float maxFallingVelocity = 20f;

    public float coyoteTime = 0.1f;
    public float accelerationTimeAirborne = 0.2f;
    public float accelerationTimeGrounded = 0.05f;
    public float walkingSpeed = 2;
}
