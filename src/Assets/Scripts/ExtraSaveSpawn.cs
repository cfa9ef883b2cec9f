/*
 * Room-bound objects that register in GameManager's activeObjects so they can be shown or hidden
 * by room ID. An ExtraSaveSpawn, if enabled in options, sets its parent checkpoint on the player
 * and moves that checkpoint's respawn to itself while the player stands in it during play. It can
 * also reveal a platform that persists only while its room stays shown. ActiveObject toggles its
 * GameObject, or only its renderer and Spine animation, by matching the given room ID against its
 * own.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

public class ExtraSaveSpawn : MonoBehaviour, IActiveObject
{
    [SerializeField] private bool faceLeft;
    [SerializeField] private bool usePlatform;
    [SerializeField] private GameObject platform;
    public UnityEvent OnTrigger;

    private Checkpoint checkPoint;
    private SkeletonAnimation flagAnimation;
    private bool triggered;
    /// <summary>
    /// Set on trigger and cleared when another room is shown or hidden, so the platform returns
    /// only in the room where it was earned.
    /// </summary>
    private bool platformActivated;

    private void Start()
    {
        checkPoint = GetComponentInParent<Checkpoint>();
        flagAnimation = GetComponentInChildren<SkeletonAnimation>();

        if (platform != null)
        {
            platform.SetActive(false);
        }

        GameManager.Instance.activeObjects.Add(this);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // OnTriggerStay2D keeps checking while the player overlaps, so it can fire once the player
        // is alive and the state is GAME. triggered stops it from repeating.
        if(GameOptions.Instance.GetExtraSpawnPoints() && GameManager.Instance.IsGameState(GameManager.GameState.GAME) && collision.CompareTag("Player") && !Player.Instance.IsPlayerState(Player.PlayerState.DIE))
        {
            Trigger();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Any collider leaving resets triggered, not only the player.
        triggered = false;
    }

    public void Trigger()
    {
        if (!triggered)
        {
            GameManager.Instance.SaveCollectibles();

            Player.Instance.SetCheckPoint(checkPoint, faceLeft);
            // Moves the checkpoint's respawn here, and Checkpoint.ResetSpawnPos moves it back to
            // spawnPos.
            checkPoint.SetCurrentSpawnPos(transform);

            triggered = true;
            platformActivated = true;

            OnTrigger.Invoke();
        }
    }

    /// <summary>
    /// Show also hides spawns whose parent room ID differs, so one Show call leaves only this
    /// room's spawns active.
    /// </summary>
    public void Show(string roomID)
    {
        if (checkPoint.GetRoomID() == roomID)
        {
            gameObject.SetActive(true);
            if(usePlatform && platformActivated)
            {
                // The platform returns only if usePlatform is set and the spawn was triggered
                // since its room was last left.
                platform.SetActive(true);
            }
        }
        else
        {
            gameObject.SetActive(false);
            if (platform != null)
            {
                platform.SetActive(false);
            }
            platformActivated = false;

        }
    }

    public void Hide(string roomID)
    {
        if (checkPoint.GetRoomID() != roomID)
        {
            gameObject.SetActive(false);
            if (platform != null)
            {
                platform.SetActive(false);
            }
            platformActivated = false;
        }
    }

    public void RestartToStartPosition()
    {

    }
}

public class ActiveObject : MonoBehaviour, IActiveObject
{
    [SerializeField] private bool disableGameobject;
    private string roomID;
    private float startVolume;
    private SkeletonAnimation skeletonAnimation;
    private Renderer objectRenderer;

    void Awake()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        objectRenderer = GetComponent<Renderer>();
        // The room ID is read in Awake, before Start registers the object. Without a parent
        // checkpoint it stays null and matches only a null room ID.
        Checkpoint parentCheckpoint = GetComponentInParent<Checkpoint>();

        if (parentCheckpoint != null)
        {
            roomID = parentCheckpoint.GetRoomID();
        }
    }

    private void Start()
    {
        GameManager.Instance.activeObjects.Add(this);
    }

    public void Show(string roomID)
    {
        if (roomID == this.roomID)
        {
            // Without disableGameobject, only the renderer and Spine animation toggle, so the
            // object's scripts keep running.
            if (disableGameobject)
            {
                gameObject.SetActive(true);
            }
            else
            {
                if (skeletonAnimation != null)
                {
                    skeletonAnimation.enabled = true;
                }

                if (objectRenderer != null)
                {
                    objectRenderer.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Show never hides anything here, so hiding happens only through a Hide call with a different
    /// room ID.
    /// </summary>
    public void Hide(string roomID)
    {
        if (roomID != this.roomID)
        {
            if (disableGameobject)
            {
                gameObject.SetActive(false);
            }
            else
            {
                if (skeletonAnimation != null)
                {
                    skeletonAnimation.enabled = false;
                }

                if (objectRenderer != null)
                {
                    objectRenderer.enabled = false;
                }
            }
        }
    }

    public void RestartToStartPosition()
    {
    }
}
