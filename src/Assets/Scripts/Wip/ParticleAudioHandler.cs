/*
 * Holds a list of clips and caches the AudioSource that RequireComponent keeps on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ParticleAudioHandler : MonoBehaviour
{
	public AudioClip[] emitSounds;
	AudioSource audioSource;

	void Start()
	{
		audioSource = GetComponent<AudioSource>();
	}

    void Update()
    {
        
    }
}
