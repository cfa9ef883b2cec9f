/*
 * Attaches the player to the jetpack as a wall handle when the player is inside this trigger and
 * within wallGrabDistance of its position, and reports that state to BoostController through
 * PlayerOnBoostHandle. Update grabs only while CanGrab is true, and never while the player is
 * already on a wall handle or pipe dashing. Moving out of range, calling StopBoostHandle, or
 * leaving the trigger releases the player.
 */
using UnityEngine;

public class BoostHandle : MonoBehaviour
{
    [SerializeField]
    private float wallGrabDistance = 0.4f;
    [SerializeField]
    private int wallDir = 1;

    private bool playerOnTrigger;
    /// <summary>
    /// Prevents StartWallHandle from being called again on every frame while the player stays in
    /// range.
    /// </summary>
    private bool wallHandleActive;
    private bool playerOnHandle;
    private BoostController boostController;
    [Header("Audio")]
    [SerializeField]
    private FMODUnity.StudioEventEmitter audioEmitter;

    private void Start()
    {
        boostController = GetComponentInParent<BoostController>();
    }

    void Update()
    {
        if (playerOnTrigger && !Player.Instance.IsPlayerState(Player.PlayerState.ONWALLHANDLE) && !Player.Instance.playerDash.IsPipeDashing())
        {
            if (Vector2.Distance(Player.Instance.GetPlayerPosition(), transform.position) <= wallGrabDistance)
            {
                if (!wallHandleActive)
                {
                    if (boostController.CanGrab())
                    {
                        Player.Instance.StartWallHandle(transform, wallDir, false, true);
                        Player.Instance.RumbleController(0, 0.4f, 0.1f);
                        if (audioEmitter != null)
                        {
                            audioEmitter.Play();
                        }
                        wallHandleActive = true;

                        playerOnHandle = true;
                    }
                }
            }
            else
            {
                if (wallHandleActive)
                {
                    StopBoostHandle();
                }
            }
        }
    }

    /// <summary>
    /// Releases the player and gives back movement control. It is called here when the player
    /// drifts out of range, and by BoostController on wall contact and after an explosion.
    /// </summary>
    public void StopBoostHandle()
    {
        Player.Instance.StopWallHandle(transform);
        wallHandleActive = false;
        playerOnHandle = false;
        Player.Instance.CanControlMovement(true);
    }

    /// <summary>
    /// Clears only playerOnHandle. wallHandleActive stays set, so Update will not grab again until
    /// StopBoostHandle or a trigger exit clears it.
    /// </summary>
    public void PlayerJumpedOff()
    {
        playerOnHandle = false;
    }

    public bool PlayerOnBoostHandle()
    {
        return playerOnHandle;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnTrigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnTrigger = false;
            wallHandleActive = false;
            playerOnHandle = false;
            Player.Instance.StopWallHandle(transform);
        }
    }
}
