/*
 * Debug-only helper: with debug buttons on, pressing E sets respawn here and kills the player;
 * otherwise it disables itself.
 */
using UnityEngine;

public class EndingPipeTeleporter : MonoBehaviour
{
    private Checkpoint checkPoint;

    void Start()
    {
        if (GameOptions.Instance.useDebugButtons)
        {
            checkPoint = GetComponentInParent<Checkpoint>();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (GameOptions.Instance.useDebugButtons && Input.GetKeyDown(KeyCode.E))
        {
            Spawn();
        }
    }

    private void Spawn()
    {
        // Its own transform skips the checkpoint's save, and false leaves the level timer off.
        checkPoint.OnTrigger(transform, false, false);
        Player.Instance.KillPlayer();
    }
}
