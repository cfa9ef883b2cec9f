/*
 * Moves the player between a linked pair of portals and launches them out of the destination.
 * Entering one portal hands the player to TeleportPlayer, which places them on the other portal,
 * clears dash and stomp, refills dash and double jump and takes away control. A coroutine then
 * waits until the destination is visible plus launchDelay, sets the player's velocity along that
 * portal's direction and returns control after playerPushTime. Player trigger entry plays the
 * active sound on this object.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class Teleport : MonoBehaviour
{
    public Portal portalA;
    public Portal portalB;
    public bool teleported;

    [SerializeField] private float portalVelocity = 15f;
    [SerializeField] private float playerPushTime = 0.1f;
    [SerializeField] private float launchDelay = 0.3f;

    // visuals
    public ParticleSystem[] teleportParticles;

    [Header("Audio")]
    [SerializeField] private StudioEventEmitter portalActiveAudioEvent;
    [SerializeField] private StudioEventEmitter portalInAAudioEvent;
    [SerializeField] private StudioEventEmitter portalOutAAudioEvent;
    [SerializeField] private StudioEventEmitter portalInBAudioEvent;
    [SerializeField] private StudioEventEmitter portalOutBAudioEvent;

    private void Start()
    {
        TurnLights(false);
    }

    public void DoAction()
    {

    }

    /// <summary>
    /// Any portal other than portalA is treated as portalB, so the destination is the other portal
    /// of the pair.
    /// </summary>
    public void TeleportPlayer(Portal portal)
    {
        if (portal == portalA)
        {
            // The destination is recorded as the previous dash position before the player is moved
            // there.
            Player.Instance.SetPreviousDashPosition(portalB.transform.position);
            teleported = true;
            Player.Instance.StopDash();
            Player.Instance.OnTeleport();
            Player.Instance.StopStomp();
            Player.Instance.SetDashReady();
            Player.Instance.SetDoubleJumpReady();
            Player.Instance.SetPlayerPosition(portalB.transform.position);
            // Control stays off until the launch coroutine's push time has passed.
            Player.Instance.CanControlMovement(false);
            portalInAAudioEvent.Play();
            StartCoroutine(WaitForPortalBeVisibleAndLaunchPlayer(portalB));
        }
        else
        {
            Player.Instance.SetPreviousDashPosition(portalA.transform.position);
            teleported = true;
            Player.Instance.StopDash();
            Player.Instance.OnTeleport();
            Player.Instance.StopStomp();
            Player.Instance.SetDashReady();
            Player.Instance.SetDoubleJumpReady();
            Player.Instance.SetPlayerPosition(portalA.transform.position);
            Player.Instance.CanControlMovement(false);
            portalInBAudioEvent.Play();
            StartCoroutine(WaitForPortalBeVisibleAndLaunchPlayer(portalA));
        }
    }

    /*
     * Wait for the destination portal to be visible
     * before launching the player out of it.
     */
    private IEnumerator WaitForPortalBeVisibleAndLaunchPlayer(Portal currentPortal)
    {
        PlayParticles();
        float duration = 0f;
        // Polls once per frame until the destination portal reports it is visible; the launch
        // delay only starts after that.
        while (!currentPortal.IsVisible())
        {
            duration += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(launchDelay);

        Player.Instance.StopTeleport();
        Player.Instance.SetGravity(true);
        // Velocity is portalVelocity times the portal direction, e.g. a direction of (0, 1) with
        // the default 15 gives (0, 15).
        Player.Instance.SetVelocity(portalVelocity * currentPortal.GetPortalDirection());
        Player.Instance.SetPlayerState(Player.PlayerState.JUMPPAD);
        // Turns control off again and restores it after playerPushTime, 0.1 s by default, so the
        // start of the launch cannot be steered.
        StartCoroutine(PlayerNotInControlForSeconds(playerPushTime));
        // The exit sound matches the destination portal.
        if (currentPortal == portalA)
        {
            portalOutAAudioEvent.Play();
        } else
        {
            portalOutBAudioEvent.Play();
        }
        PlayParticles();
    }

    private IEnumerator PlayerNotInControlForSeconds(float seconds)
    {
        Player.Instance.CanControlMovement(false);
        yield return new WaitForSeconds(seconds);
        Player.Instance.CanControlMovement(true);
    }

    private void PlayParticles()
    {
        for (int i = 0; i < teleportParticles.Length; i++)
        {
            teleportParticles[i].Play();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            TurnLights(true);
            portalActiveAudioEvent.Play();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            TurnLights(false);
        }
    }

    private void TurnLights(bool lightsOn)
    {
    }
}
