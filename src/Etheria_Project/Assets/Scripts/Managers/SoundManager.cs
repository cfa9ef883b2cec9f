/*
 * Keeps one SoundManager as the static Instance and forwards one-shot FMOD events, given by event
 * path, to RuntimeManager at a world position.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using FMOD;

public class SoundManager : MonoBehaviour
{
	#region variables

	public static SoundManager Instance;

	#endregion

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			Destroy(gameObject);
		}
	}

	public void PlayOneShot(string soundEvent, Vector3 position)
    {
		RuntimeManager.PlayOneShot(soundEvent, position);
	}
}
