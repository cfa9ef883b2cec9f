/*
 * Controls a spike that falls when triggered. Trigger plays the crack effects, shakes the camera
 * and starts WaitAndFall, which after waitTime makes the child body non-kinematic so physics moves
 * it. WaitAndStopFalling then freezes the body again after 4 seconds if nothing has destroyed it
 * first. Destroy, called by the damager on contact, freezes and hides the body and plays the
 * destroy sound and particle at its position. Show for this spike's room puts the body back at its
 * start, active and frozen.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class FallingSpike : MonoBehaviour, IActiveObject
{
    [SerializeField] private ParticleSystem crackParticle;
    [SerializeField] private ParticleSystem destroyParticle;
    [SerializeField] private float waitTime = 0.1f;
    [HeaderAttribute("Audio")]
    [SerializeField] private StudioEventEmitter crackSoundEmitter;
    [SerializeField] private StudioEventEmitter fallSoundEmitter;
    [SerializeField] private StudioEventEmitter destroySoundEmitter;

    private Rigidbody2D fallingSpike;
    private string roomID;
    private Vector3 startPosition;
    private bool isFalling;

    void Start()
    {
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
        // The first Rigidbody2D found among the children is the moving spike, and its starting
        // world position is stored for Init.
        fallingSpike = GetComponentInChildren<Rigidbody2D>();
        startPosition = fallingSpike.transform.position;
        // Kept kinematic so that it hangs in place until WaitAndFall releases it.
        fallingSpike.isKinematic = true;
    }

    public void Trigger()
    {
        StartCoroutine(WaitAndFall(waitTime));
        if(crackParticle != null)
        {
            crackParticle.Play();
        }
        if(crackSoundEmitter != null)
        {
            crackSoundEmitter.Play();
        }
        ProCamera2DShake.Instance.Shake(0);
    }

    public void Destroy()
    {
        fallingSpike.isKinematic = true;
        fallingSpike.velocity = Vector2.zero;
        fallingSpike.gameObject.SetActive(false);
        if(fallSoundEmitter != null)
        {
            fallSoundEmitter.Stop();
        }
        if(destroySoundEmitter != null)
        {
            destroySoundEmitter.Play();
        }
        // The particle is moved to the spike's last position, so the burst appears where it hit.
        destroyParticle.transform.position = fallingSpike.transform.position;
        destroyParticle.Play();
        // Cancels WaitAndStopFalling so it cannot later act on a spike that is already destroyed.
        StopAllCoroutines();
    }

    IEnumerator WaitAndFall(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        fallingSpike.isKinematic = false;
        if (fallSoundEmitter != null)
        {
            fallSoundEmitter.Play();
        }
        StartCoroutine(WaitAndStopFalling());
    }

    IEnumerator WaitAndStopFalling()
    {
        // Timeout: a spike that hits nothing within 4 seconds is frozen where it is.
        yield return new WaitForSeconds(4f);
        if (fallSoundEmitter != null)
        {
            fallSoundEmitter.Stop();
        }
        fallingSpike.isKinematic = true;
        fallingSpike.velocity = Vector2.zero;
    }

    private void Init()
    {
        fallingSpike.gameObject.SetActive(true);
        fallingSpike.transform.position = startPosition;
        fallingSpike.isKinematic = true;
        fallingSpike.velocity = Vector2.zero;
        // Cancels a pending fall, so a spike re-shown partway through falling stays at its start.
        StopAllCoroutines();
    }

    public void Show(string roomID)
    {
        if (this.roomID == roomID)
        {
            Init();
        }
    }

    public void Hide(string roomID)
    {
        // Leaving the room only cancels timers. The body keeps its current state until Show calls
        // Init.
        if (this.roomID != roomID)
        {
            StopAllCoroutines();
        }
    }
    public void RestartToStartPosition()
    {
        return;
    }
}
