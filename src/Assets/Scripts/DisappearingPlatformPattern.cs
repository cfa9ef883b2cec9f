/*
 * Staggers the listed platforms so each one starts delayTime later than the one before.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisappearingPlatformPattern : MonoBehaviour
{
	[SerializeField] private List<DisappearingPlatform> disappearingPlatforms;
	[SerializeField] private float delayTime = 0.8f;
	[SerializeField] private float timeActive = 1f;
	[SerializeField] private float waitTime = 4f;

	private void Start()
	{
		for (int i = 0; i < disappearingPlatforms.Count; i++)
		{
			// With delayTime 0.8, platforms 0, 1 and 2 get offsets 0, 0.8 and 1.6.
			disappearingPlatforms[i].SetTimings(delayTime * i, timeActive, waitTime);
		}	
	}
}
