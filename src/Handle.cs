/*
 * Lets the player grab a handle when they are inside its trigger and either close enough or
 * dashing, and holds them with Player.StartWallHandle until they move out of range or leave the
 * trigger. Update polls every frame and uses wallHandleActive so the grab starts once and the
 * release runs once; the trigger callbacks only set or clear playerOnTrigger. While the player
 * holds on and has the DASH skill, GetDashDirection maps raw stick input to a dash direction and
 * ShowDashDirectionIndicator rotates dashArrow to match. Show and Hide take a room ID and switch
 * the Spine skeleton on only in this handle's room.
 */
using UnityEngine;
using UnityEngine.Events;
using Rewired;
using Spine.Unity;

public class Handle : MonoBehaviour, IActiveObject {

    [SerializeField]
    private bool onWall;

    [SerializeField]
    private bool changeAnimationOnTrigger;

    [SerializeField]
    private GameObject dashArrow;

    [SerializeField] private SkeletonAnimation skeletonAnimation;
    [SerializeField] private AnimationReferenceAsset idleAnimation;
    [SerializeField] private AnimationReferenceAsset activeAnimation;

    [Header("Audio")]
    [SerializeField] private FMODUnity.StudioEventEmitter audioEmitter;


    [SerializeField]
    private float wallGrabDistance = 0.4f;
    [SerializeField]
    private int wallDir = 1;
    public UnityEvent PlayerOnTrigger;

    private bool playerOnTrigger;
    private bool wallHandleActive;
    private ElevatorMovement elevatorMovement;
    private string roomID;

    private void Start() {        
        elevatorMovement = GetComponentInParent<ElevatorMovement>();

        if (skeletonAnimation == null) {
            skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        }

        // Requires a Checkpoint on this object or a parent; its room ID is what Show and Hide
        // compare against.
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    private void Update() {
        if (playerOnTrigger && !Player.Instance.IsKilled) {
            // A dash counts as a grab at any distance inside the trigger; otherwise an active grab
            // is released in the else branch below.
            if (Vector2.Distance(Player.Instance.GetPlayerPosition(), transform.position) <= wallGrabDistance || Player.Instance.IsDashing()) {

                if (PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.DASH)) {
                    ShowDashDirectionIndicator();
                }

                if (!wallHandleActive) {

                    // Without an ElevatorMovement parent the grab is unconditional and passes true
                    // for the last argument; under an elevator it waits for CanGrab, passes onWall
                    // and leaves the animation unchanged.
                    if (elevatorMovement == null) {
                        Player.Instance.StartWallHandle(transform, wallDir, true);
                        Player.Instance.RumbleController(0, 0.4f, 0.1f);
                        wallHandleActive = true;

                        PlayerOnTrigger.Invoke();

                        if (audioEmitter != null) {
                            audioEmitter.Play();
                        }

                        if (changeAnimationOnTrigger) {
                            skeletonAnimation.AnimationState.SetAnimation(0, activeAnimation, true);
                        }
                    } else {
                        if (elevatorMovement.CanGrab()) {
                            Player.Instance.StartWallHandle(transform, wallDir, onWall);
                            Player.Instance.RumbleController(0, 0.4f, 0.1f);
                            wallHandleActive = true;
                            PlayerOnTrigger.Invoke();

                            if (audioEmitter != null) {
                                audioEmitter.Play();
                            }
                        }
                    }
                }

            } else {
                // The player is still in the trigger but is out of range and not dashing, so the
                // grab is released and the visuals reset, which allows a later approach to grab
                // again.
                if (wallHandleActive) {
                    Player.Instance.StopWallHandle(transform);
                    wallHandleActive = false;

                    if (dashArrow != null) {
                        dashArrow.SetActive(false);
                    }

                    if (changeAnimationOnTrigger) {
                        skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rotation 0 points the arrow up and negative z turns it clockwise, so right is -90 and
    /// up-right is -45; the comparisons test for the exact vectors that GetDashDirection returns.
    /// </summary>
    private void ShowDashDirectionIndicator() {
        if (dashArrow != null) {
            dashArrow.SetActive(true);
            if (GetDashDirection() == Vector2.right) {
                dashArrow.transform.eulerAngles = new Vector3(0, 0, -90);
            } else if (GetDashDirection() == Vector2.left) {
                dashArrow.transform.eulerAngles = new Vector3(0, 0, 90);
            } else if (GetDashDirection() == Vector2.up) {
                dashArrow.transform.eulerAngles = new Vector3(0, 0, 0);
            } else if (GetDashDirection() == new Vector2(-1, 1).normalized) {
                dashArrow.transform.eulerAngles = new Vector3(0, 0, 45);
            } else if (GetDashDirection() == new Vector2(1, 1).normalized) {
                dashArrow.transform.eulerAngles = new Vector3(0, 0, -45);
            }
        }
    }

    /// <summary>
    /// SignedAngle(input, up) is positive when input leans right: full right gives 90, full left
    /// -90 and up-left -45; the result is bucketed at 30 and 60 degrees.
    /// </summary>
    private Vector2 GetDashDirection() {
        /* Calculate player directional input */
        Vector2 input = new Vector2(Player.Instance.playerInput.GetAxisRaw("Move Horizontal"), Player.Instance.playerInput.GetAxisRaw("Move Vertical"));

        /* Calculate angle between player input vector and up */
        float playerInputAngle = Vector2.SignedAngle(input, Vector2.up);

        /* If this dash handle is part of a wall, change dash directions accordingly */
        if (onWall) {
            /* Input vector is zero make decision based on wall direction */
            if (input == Vector2.zero) {
                // Zero input on a wall dashes away from it: wallDir 1 gives (-1, 0).
                return new Vector2(-wallDir, 0);
            }

            /* Right wall */
            if (wallDir == 1) {
                // On a right wall, leaning left past -30 dashes left or up-left, anything from -30
                // to 60 dashes up, and leaning right beyond 60 also dashes left.
                if (playerInputAngle < -60) {
                    return Vector2.left;
                } else if (playerInputAngle < -30 && playerInputAngle >= -60) {
                    return new Vector2(-1, 1).normalized;
                } else if (playerInputAngle >= -30 && playerInputAngle <= 30) {
                    return Vector2.up;
                } else if (playerInputAngle <= 60 && playerInputAngle > 30) {
                    return Vector2.up;
                } else {
                    return Vector2.left;
                }
                /* Left wall */
            } else {
                // The left wall mirrors this: beyond 60 or below -60 dashes right, 30 to 60 dashes
                // up-right, and -60 to 30 dashes up.
                if (playerInputAngle > 60) {
                    return Vector2.right;
                } else if (playerInputAngle <= 60 && playerInputAngle > 30) {
                    return new Vector2(1, 1).normalized;
                } else if (playerInputAngle >= -30 && playerInputAngle <= 30) {
                    return Vector2.up;
                } else if (playerInputAngle >= -60 && playerInputAngle < -30) {
                    return Vector2.up;
                } else {
                    return Vector2.right;
                }
            }
            /* If not on wall, change dash direction based on input direction angle */
        } else {
            /* Input vector is zero make decision solely based on wall direction */
            if (input == Vector2.zero) {
                // Off a wall, zero input dashes toward wallDir, which is the opposite of the
                // on-wall default.
                return new Vector2(wallDir, 0);
            }


            if (playerInputAngle < -60) {
                return Vector2.left;
            } else if (playerInputAngle < -30 && playerInputAngle >= -60) {
                return new Vector2(-1, 1).normalized;
            } else if (playerInputAngle > 60) {
                return Vector2.right;
            } else if (playerInputAngle <= 60 && playerInputAngle > 30) {
                return new Vector2(1, 1).normalized;
            } else if (playerInputAngle >= -30 && playerInputAngle <= 30) {
                return Vector2.up;
            }

            return Vector2.zero;
        }
    }

    public bool OnWall() {
        return onWall;
    }

    /// <summary>
    /// Also called from OnTriggerExit2D; it clears both flags and calls StopWallHandle even when no
    /// grab was active.
    /// </summary>
    public void ExitTrigger() {
        playerOnTrigger = false;
        wallHandleActive = false;

        if (dashArrow != null) {
            dashArrow.SetActive(false);
        }


        Player.Instance.StopWallHandle(transform);

        if (changeAnimationOnTrigger) {
            skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            playerOnTrigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            ExitTrigger();
        }
    }

    /* IActiveObject Interface functions */

    public void Show(string roomID) {
        // Acts only for this handle's own room, and only for animated handles: it re-enables the
        // skeleton, resets it to idle and hides the arrow.
        if (roomID == this.roomID) {
            if (changeAnimationOnTrigger) {
                skeletonAnimation.enabled = true;
                skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);

                if (dashArrow != null) {
                    dashArrow.SetActive(false);
                }
            }
        }
    }

    public void Hide(string roomID) {
        // Disables the skeleton when a different room's ID is given; handles without
        // changeAnimationOnTrigger are left untouched.
        if (roomID != this.roomID) {
            if (changeAnimationOnTrigger) {
                skeletonAnimation.enabled = false;
            }
        }
    }

    public void RestartToStartPosition() { }
}
