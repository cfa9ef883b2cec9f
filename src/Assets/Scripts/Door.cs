/*
 * A door that opens when the player enters its trigger and closes when the player leaves,
 * optionally only once a given skill is acquired. Open and Close play particles and a one-shot
 * Spine animation, and Open also turns off the blocking collider.
 */
using UnityEngine;
using Spine.Unity;
using FMODUnity;

public class Door : MonoBehaviour
{
	[SerializeField] private AnimationReferenceAsset openAnimation;
	[SerializeField] private AnimationReferenceAsset closeAnimation;
	[SerializeField] private AnimationReferenceAsset openIdleAnimation;
	[SerializeField] private AnimationReferenceAsset closeIdleAnimation;
	[SerializeField] private ParticleSystem doorParticlesUp;
	[SerializeField] private ParticleSystem doorParticlesDown;
	[SerializeField] private bool openAfterSkillPicked = false;
	[SerializeField] private PlayerSkills.Skill skill;
	[SerializeField] private Collider2D doorCollider;
	[EventRef] public string openDoorSoundEvent;
	[EventRef] public string closeDoorSoundEvent;

	private SkeletonAnimation doorAnimation;
	private void Start()
	{
		doorAnimation = GetComponentInChildren<SkeletonAnimation>();
		// Starts in the closed idle pose; Open and Close read the current track-0 animation to
		// decide whether to play a sound.
		doorAnimation.AnimationState.SetAnimation(0, closeIdleAnimation, false);
	}
	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("Player"))
		{
			if (!openAfterSkillPicked)
			{
				Open();
			}
			else if (openAfterSkillPicked && PlayerSkills.Instance.IsSkillAcquired(skill))
            {
				Open();
			}
		}
	}
	private void Open()
    {
		// The sound plays only when the door is currently in a closed animation and the game is in
		// the GAME state; this check must run before SetAnimation replaces the current entry.
		if (doorAnimation.AnimationState.GetCurrent(0).Animation == closeAnimation.Animation || doorAnimation.AnimationState.GetCurrent(0).Animation == closeIdleAnimation.Animation)
        {
			if (GameManager.Instance.IsGameState(GameManager.GameState.GAME))
			{
				AudioUtils.Play(openDoorSoundEvent, transform.position);
			}
		}
		if (doorParticlesUp != null)
		{
			doorParticlesUp.Play();
		}
		if (doorParticlesDown != null)
		{
			doorParticlesDown.Play();
		}
		doorAnimation.AnimationState.SetAnimation(0, openAnimation, false);
		if (doorCollider != null)
		{
			doorCollider.enabled = false;
		}
	}
	private void Close()
    {
		// Same rule as Open: the close sound plays only when the door is in an open animation
		// during GAME.
		if (doorAnimation.AnimationState.GetCurrent(0).Animation == openAnimation.Animation ||doorAnimation.AnimationState.GetCurrent(0).Animation == openIdleAnimation.Animation)
		{
			if (GameManager.Instance.IsGameState(GameManager.GameState.GAME))
			{
				AudioUtils.Play(closeDoorSoundEvent, transform.position);
			}
		}
		if (doorParticlesUp != null)
		{
			doorParticlesUp.Play();
		}
		if (doorParticlesDown != null)
		{
			doorParticlesDown.Play();
		}
		doorAnimation.AnimationState.SetAnimation(0, closeAnimation, false);
	}
    private void OnTriggerExit2D(Collider2D collision)
    {
		if (collision.CompareTag("Player"))
		{
			// With no skill requirement, or once the skill is acquired, leaving closes the door;
			// otherwise the door stays as it is.
			if (!openAfterSkillPicked)
			{
				Close();
			}
			else if (openAfterSkillPicked && PlayerSkills.Instance.IsSkillAcquired(skill))
            {
				Close();
            }
		}
	}
}
