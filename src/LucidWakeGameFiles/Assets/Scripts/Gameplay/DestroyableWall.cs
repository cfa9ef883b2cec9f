/*
 * Implements a breakable wall. HitDestroyableObject accepts only the first hit: it disables the
 * collider, calls the player's SetDashReady and SetDoubleJumpReady, rumbles the controller and
 * calls Explode. Explode plays the sound and particle, hides the intact wall objects, launches
 * every child DestroyablePiece and hides the tntExplosion object. RestartToStartPosition rebuilds
 * everything, either after respawnTime through the Respawn coroutine or when the room system calls
 * Show or Hide. Start registers the wall with GameManager's active objects for those room calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Com.LuisPedroFonseca.ProCamera2D;

public class DestroyableWall : MonoBehaviour, IActiveObject, IDestroyable
{
    [SerializeField] private GameObject[] wallSpriteRenderers;
    [SerializeField] private GameObject tntExplosion;
    [SerializeField] private ParticleSystem explodeParticle;

    private DestroyablePiece[] pieces;
    private Collider2D collider2d;
    private bool isDestroyed = false;
    private Vector3 spawnPosition;
    private string levelIndex;
    [SerializeField] private float respawnTime;

    [HeaderAttribute("Audio")]
    [SerializeField] private StudioEventEmitter destroySoundEmitter;

    [SerializeField] float stopTime = 0.02f;

    private void Start()
    {
        // Requires a Checkpoint on a parent object, and Show and Hide compare against its room ID.
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
        collider2d = GetComponent<Collider2D>();
        // Passing true includes inactive children, which is needed because each piece deactivates
        // itself in its own Awake.
        pieces = GetComponentsInChildren<DestroyablePiece>(true);
        spawnPosition = transform.position;
    }

    public void HitDestroyableObject(Vector3 hitPosition, float force)
    {
        // isDestroyed turns further hits into no-ops until RestartToStartPosition clears it.
        if(!isDestroyed)
        {
            collider2d.enabled = false;
            isDestroyed = true;
            Player.Instance.SetDashReady();
            Player.Instance.SetDoubleJumpReady();
            Player.Instance.RumbleController(0, 0.4f, 0.1f);
            Explode(hitPosition, force);
        }
    }

    public void Explode(Vector3 hitPosition, float force)
    {
        PlaySound();
        this.PlayParticle();

        foreach (GameObject wallMaterial in wallSpriteRenderers)
        {
            wallMaterial.SetActive(false);
        }
        
        for(int i = 0; i < pieces.Length; i++)
        {
            pieces[i].Explode(hitPosition, force);
        }
        tntExplosion.SetActive(false);
        // A respawnTime of zero or less leaves the wall broken until a room change rebuilds it.
        if (respawnTime > 0)
        {
            StartCoroutine(Respawn(respawnTime));
        }
    }

    /// <summary>
    /// Shakes the camera and freezes game time. It must wait in real time, because a scaled wait
    /// would never finish while timeScale is 0.
    /// </summary>
    IEnumerator StopForSeconds(float seconds)
    {
        ProCamera2DShake.Instance.Shake("SmallExplosion");
        Time.timeScale = 0;
        yield return new WaitForSecondsRealtime(seconds);
        Time.timeScale = 1;
    }

    IEnumerator Respawn(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        RestartToStartPosition();
    }

    private void PlaySound()
    {
        destroySoundEmitter.Play();
    }

    private void PlayParticle()
    {
        if (explodeParticle != null)
        {
            explodeParticle.Play();
        }
    }
    public bool IsDestroyed()
    {
        return isDestroyed;
    }

    public void RestartToStartPosition()
    {
        // Cancels a pending Respawn so that a room reset is not followed by a second rebuild. This
        // also runs when the wall was never broken.
        StopAllCoroutines();
        transform.position = spawnPosition;
        foreach (GameObject wallMaterial in wallSpriteRenderers)
        {
            wallMaterial.SetActive(true);
        }
        collider2d.enabled = true;
        isDestroyed = false;
        for (int i = 0; i < pieces.Length; i++)
        {
            // Each piece stops its fade, returns to its recorded pose and hides again.
            pieces[i].Reset();
        }
        tntExplosion.SetActive(true);
    }

    public void Show(string roomID)
    {
        if (levelIndex == roomID)
        {
            RestartToStartPosition();
        }
    }

    /// <summary>
    /// Rebuilds the wall when a different room becomes current, so it is whole whenever the player
    /// comes back.
    /// </summary>
    public void Hide(string roomID)
    {
        if (levelIndex != roomID)
        {
            RestartToStartPosition();
        }
    }

    // IDestroyable
    public bool CanBeDestroyedWithDash() { return true; }
}
