/*
 * Passes FMOD event paths to AudioUtils.Play at this object's position when a chapter or
 * checkpoint starts. A chapter start also plays the particle effect if one is assigned.
 */
using UnityEngine;

public class ChapterStart : MonoBehaviour
{
	[FMODUnity.EventRef]
	[SerializeField] private string startChapterSound;
	[FMODUnity.EventRef]
	[SerializeField] private string startCheckpointSound;
	[SerializeField] private ParticleSystem startEffect;

	public void PlayStartChapter()
	{
		AudioUtils.Play(startChapterSound, transform.position);
		if (startEffect != null)
		{
			startEffect.Play();
		}
	}

	public void PlayStartCheckpoint()
	{
		AudioUtils.Play(startCheckpointSound, transform.position);
	}
}
