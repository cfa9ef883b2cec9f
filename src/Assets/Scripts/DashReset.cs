/*
 * A pickup that refills the player's dash and double jump on contact, then hides itself and comes
 * back after respawnTime seconds. Collect disables the collider and starts HideForSeconds, which
 * hides the mesh, waits, then re-enables everything and plays the reborn animation followed by a
 * looping idle. Spawn restores the same visible state at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using FMODUnity;

public class DashReset : MonoBehaviour, ICollectable
{
	[SerializeField] private float respawnTime = 0.5f;
	[SerializeField] private ParticleSystem collectParticles;
	[SerializeField] private ParticleSystem spawnParticles;
	[SerializeField] private ParticleSystem sparkleParticles;
	[SerializeField] private AnimationReferenceAsset idleAnimation;
	[SerializeField] private AnimationReferenceAsset rebornAnimation;
	[Header("Audio")]
	[EventRef][SerializeField] private string collectSound;
    private SkeletonAnimation skeletonAnimation;
	private MeshRenderer meshRenderer;
    private Collider2D collider2d;
    /// <summary>
    /// isActive is false only while HideForSeconds is waiting; collected stays true from collection
    /// until the respawn, so either one blocks a second Collect.
    /// </summary>
    private bool isActive = true;
	private bool collected;

    private void Start()
	{
		collider2d = GetComponent<Collider2D>();
		skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
		meshRenderer = GetComponentInChildren<MeshRenderer>();
	}
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
			Collect();
        }
 
    }
	private IEnumerator HideForSeconds(float seconds)
	{
		isActive = false;
		meshRenderer.enabled = false;
		yield return new WaitForSeconds(seconds);
		collected = false;
		collider2d.enabled = true;
		isActive = true;
		meshRenderer.enabled = true;
		skeletonAnimation.AnimationState.SetAnimation(0, rebornAnimation, false);
		// Idle is queued with zero delay after the non-looping reborn animation, so it starts when
		// reborn finishes.
		skeletonAnimation.AnimationState.AddAnimation(0, idleAnimation, true, 0f);
		if (spawnParticles)
		{
			spawnParticles.Play();
		}
		if (sparkleParticles)
		{
			sparkleParticles.Play();
		}
	}

    #region Interface methods 

	public void Collect()
    {
		if (isActive && !collected)
        {
			Player.Instance.SetDashReady();
			Player.Instance.SetDoubleJumpReady();
			collected = true;
			// Disabling the collider stops further trigger calls until HideForSeconds re-enables
			// it.
			collider2d.enabled = false;
			StartCoroutine(HideForSeconds(respawnTime));
			if (collectParticles)
			{
				collectParticles.Play();
			}
			if (sparkleParticles)
			{
				sparkleParticles.Stop();
			}
			AudioUtils.Play(collectSound, transform.position);
			Player.Instance.RumbleController(0, 0.4f, 0.1f);
			Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake(0);
		}
	}

	public void Save()
	{
	}

	public void Spawn()
	{
		// Stops a pending HideForSeconds so it cannot run its respawn steps after this reset.
		StopAllCoroutines();
		isActive = true;
		collected = false;
		collider2d.enabled = true;
		meshRenderer.enabled = true;
		if (sparkleParticles)
		{
			sparkleParticles.Play();
		}
		skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);
	}

	#endregion
}
