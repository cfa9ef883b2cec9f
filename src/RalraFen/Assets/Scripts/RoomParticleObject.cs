/*
 * Plays a room's particle effect only while the player is in that room and the particle option is
 * on. It registers with GameManager to receive room changes and option toggles.
 */
using UnityEngine;

public class RoomParticleObject : MonoBehaviour, IActiveObject, IRoomParticle
{
    private ParticleSystem ps;
    private string levelIndex;
    private bool playerIsInCurrentRoom;

    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
    }

    // Use this for initialization
    void Start()
    {
        GameManager.Instance.activeObjects.Add(this);
        GameManager.Instance.roomParticles.Add(this);
    }

    public void Hide(string roomID)
    {
        if (levelIndex != roomID)
        {
            // A plain Stop lets live particles fade out, while Disable clears them at once.
            ps.Stop();
            playerIsInCurrentRoom = false;
        }
    }

    public void Show(string roomID)
    {
        if (levelIndex == roomID)
        {
            playerIsInCurrentRoom = true;
            if (GameOptions.Instance.GetShowParticles())
            {
                ps.Play();
            }
        }
    }

    public void RestartToStartPosition()
    {
    }

    public void Enable()
    {
        // Turning the option back on resumes particles only in the room the player is in.
        if (playerIsInCurrentRoom && GameOptions.Instance.GetShowParticles())
        {
            ps.Play();
        }
    }

    public void Disable()
    {
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }
}
