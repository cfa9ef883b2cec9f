/*
 * Slides this object along its local right axis at parallaxSpeed units per second while
 * moveParallax is set. It uses unscaled time, so it keeps moving when timeScale is 0.
 * RestorePosition stops it and snaps it back to where Awake found it.
 */
using UnityEngine;

public class ParallaxOption : MonoBehaviour
{
	public bool moveParallax;
	[SerializeField] private float parallaxSpeed = 1f;
	private Vector3 storedPosition;

	void Awake()
	{
		storedPosition = transform.position;
	}

	void Update()
	{
		if (moveParallax)
		{
			transform.Translate(Vector3.right * parallaxSpeed * Time.unscaledDeltaTime);
		}
	}

	public Vector3 GetStoredPosition()
	{
		return storedPosition;
	}

	public void RestorePosition()
	{
		moveParallax = false;
		transform.position = storedPosition;
	}
}
