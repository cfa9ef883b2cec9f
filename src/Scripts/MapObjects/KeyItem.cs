/*
 * Key pickup that, on the first player contact, hides its sprite and collider and plays its child
 * particle systems and sound. Save marks it as permanent, and Spawn restores it only if it was
 * collected without a save in between.
 */
using UnityEngine;

public class KeyItem : MonoBehaviour, ICollectable
{
    public bool isCollected;
    [FMODUnity.EventRef]
    public string keySound;

    private bool isSaved;

    private SpriteRenderer spriteRenderer;
    private ParticleSystem[] particleSystems;

    private Collider2D collider2d;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Child particle systems are gathered once here and are all played on collection.
        particleSystems = GetComponentsInChildren<ParticleSystem>();

        collider2d = GetComponent<Collider2D>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // checks if the hand reaches the item, if true then show feedback and hide the key for this session.
        if (collision.CompareTag("Player") && isCollected == false)
        {
            Collect();
        }
    }

    public void Collect()
    {
        // Repeat calls do nothing once the key is collected.
        if (!isCollected)
        {
            isCollected = true;
            spriteRenderer.enabled = false;
            collider2d.enabled = false;
            PlayParticles();
            AudioUtils.Play(keySound, transform.position);
        }
    }

    public void Save()
    {
        isSaved = true;
    }

    public void Spawn()
    {
        // A saved key stays collected through every later Spawn.
        if (!isSaved)
        {
            isCollected = false;
            spriteRenderer.enabled = true;
            collider2d.enabled = true;
        }
    }

    private void PlayParticles ()
    {
        foreach (ParticleSystem particles in particleSystems)
        {
            particles.Play();
        }
    }
}
