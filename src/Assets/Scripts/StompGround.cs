/*
 * Breakable ground that moves one step through crackedSprites on each HitDestroyableObject call,
 * playing hit particles and a crack sound. On the hit past the last sprite it hides the sprite,
 * turns off its collider and plays the explosion. It adds itself to GameManager's active objects,
 * and Show for its own room restores it unless it was destroyed. Nothing in this class clears
 * isDestroyed, so once destroyed it stays broken.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class StompGround : MonoBehaviour, IActiveObject, IDestroyable
{
    [SerializeField] private Sprite[] crackedSprites;
    [SerializeField] private ParticleSystem hitParticleSystem;
    [SerializeField] private ParticleSystem explodeParticleSystem;
    [Header("Audio")]
    [SerializeField] private List<StudioEventEmitter> crackAudioEvents;

    private Collider2D collider2d;
    private SpriteRenderer spriteRenderer;
    private DestroyablePiece[] pieces;
    private int currentSpriteIndex;
    private bool isDestroyed;

    private string roomID;
    // Start is called before the first frame update
    void Start()
    {
        GameManager.Instance.activeObjects.Add(this);

        collider2d = GetComponent<Collider2D>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        pieces = GetComponentsInChildren<DestroyablePiece>();
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
    }

    public void HitDestroyableObject(Vector3 hitPosition, float force)
    {
        // With 3 sprites, hits 1 and 2 show sprites 1 and 2, and hit 3 reaches index 3, which
        // equals Length, so the ground breaks.
        currentSpriteIndex ++;
        if(currentSpriteIndex < crackedSprites.Length)
        {
            spriteRenderer.sprite = crackedSprites[currentSpriteIndex];
            hitParticleSystem.Play();
            PlayCrackAudio();
        }
        else
        {
            isDestroyed = true;
            spriteRenderer.gameObject.SetActive(false);
            collider2d.enabled = false;
            explodeParticleSystem.Play();

            // Play a different sound when the object gets destroyed
            PlayCrackAudio();
        }
        
    }

    void PlayCrackAudio()
    {
        // Hit n plays crackAudioEvents[n-1], so the list needs as many entries as crackedSprites;
        // the breaking hit uses the last one.
        crackAudioEvents[currentSpriteIndex - 1].Play();
    }

    /// <summary>
    /// Puts the first sprite back and turns the collider on again; isDestroyed is left unchanged.
    /// </summary>
    void Reset()
    {
        currentSpriteIndex = 0;
        spriteRenderer.sprite = crackedSprites[currentSpriteIndex];
        spriteRenderer.gameObject.SetActive(true);
        collider2d.enabled = true;
    }

    public void Hide(string roomID)
    {

    }

    public void RestartToStartPosition()
    {
        
    }

    public void Show(string roomID)
    {
        if(roomID == this.roomID && !isDestroyed)
        {
            Reset();
        }
    }

    public bool CanBeDestroyedWithDash()
    {
        return false;
    }
}
