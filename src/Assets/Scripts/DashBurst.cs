/*
 * Holds the player at this point for a burst dash: a player touching it is snapped here and starts
 * the burst dash, with camera shake, rumble and a looping sound. While the player is in DASHLOAD
 * and the item is not yet locked, Update pins the player here and picks the looping Spine
 * animation for the dash direction. WaitAndLock sets locked 0.25 s after Trigger, which ends that
 * hold. Leaving the trigger outside DASHLOAD returns the item to idle and rearms it 0.25 s later.
 * It registers in GameManager.activeObjects, and Show, Hide and Spawn activate and reset it per
 * room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class DashBurst : MonoBehaviour, IActiveObject
{
	[SerializeField] private AnimationReferenceAsset idleAnimation;
	[SerializeField] private AnimationReferenceAsset activeAnimation;
	[SerializeField] private AnimationReferenceAsset dashLeftAnimation;
	[SerializeField] private AnimationReferenceAsset dashRightAnimation;
	[SerializeField] private AnimationReferenceAsset dashUpAnimation;
	[SerializeField] private AnimationReferenceAsset dashTopLeftAnimation;
	[SerializeField] private AnimationReferenceAsset dashTopRightAnimation;
	[SerializeField] private AnimationReferenceAsset dashBottomLeftAnimation;
	[SerializeField] private AnimationReferenceAsset dashBottomRightAnimation;
	[SerializeField] private Transform magneticBone;
	[Header("Audio")]
	[SerializeField] private FMODUnity.StudioEventEmitter soundEmitter;
    private SkeletonAnimation skeletonAnimation;
	private bool active=false;
	/// <summary>
	/// Set by WaitAndLock; once set, Update stops pinning the player and stops changing dash
	/// animations.
	/// </summary>
	private bool locked;
	private bool playerOnItem;
	private string levelIndex;

	private void Start()
	{
		skeletonAnimation = this.GetComponentInChildren<SkeletonAnimation>();
		// Needs a Checkpoint on this object or a parent, otherwise this call throws.
		levelIndex = this.GetComponentInParent<Checkpoint>().GetRoomID();
		GameManager.Instance.activeObjects.Add(this);
	}
	private void Update()
	{
        if (magneticBone != null)
        {
            if (playerOnItem && active && !locked && Player.Instance.playerState == Player.PlayerState.DASHLOAD)
            {
                Player.Instance.SetPlayerPosition(this.transform.position);
                magneticBone.position = this.transform.position;
            }
            else
            {
                // Outside the hold the bone follows the player's position.
                magneticBone.position = Player.Instance.GetPlayerPosition();
            }
        }
		if (playerOnItem && active && !locked && Player.Instance.playerState == Player.PlayerState.DASHLOAD)
        {
			if (skeletonAnimation!=null)
            {
				SetDashAnimation();
			}
        }

	}
	/// <summary>
	/// Matches the dash direction with Vector2 ==, which allows only tiny float differences, so
	/// diagonals must be unit length: (0.7071, 0.7071) selects top-right while (1, 1) matches
	/// nothing. A direction matching none of the seven, such as (0, -1), leaves the current
	/// animation in place. Each branch sets its loop only if it is not already current, so the loop
	/// isn't restarted every frame.
	/// </summary>
	private void SetDashAnimation()
    {
		if (Player.Instance.GetDashDirection() == new Vector2(1, 0))
		{
			if (skeletonAnimation.state.GetCurrent(0).Animation != dashRightAnimation.Animation)
			{
				skeletonAnimation.state.SetAnimation(0, dashRightAnimation, true);
			}
		}
		else if (Player.Instance.GetDashDirection() == new Vector2(-1, 0))
		{
			if (skeletonAnimation.state.GetCurrent(0).Animation != dashLeftAnimation.Animation)
			{
				skeletonAnimation.state.SetAnimation(0, dashLeftAnimation, true);
			}
		}
		else if (Player.Instance.GetDashDirection() == new Vector2(0, 1))
		{
			if (skeletonAnimation.state.GetCurrent(0).Animation != dashUpAnimation.Animation)
			{
				skeletonAnimation.state.SetAnimation(0, dashUpAnimation, true);
			}
		}
		else if (Player.Instance.GetDashDirection() == new Vector2(1, 1).normalized)
		{
			if (skeletonAnimation.state.GetCurrent(0).Animation != dashTopRightAnimation.Animation)
			{
				skeletonAnimation.state.SetAnimation(0, dashTopRightAnimation, true);
			}
		}
		else if (Player.Instance.GetDashDirection() == new Vector2(-1, 1).normalized)
		{
			if (skeletonAnimation.state.GetCurrent(0).Animation != dashTopLeftAnimation.Animation)
			{
				skeletonAnimation.state.SetAnimation(0, dashTopLeftAnimation, true);
			}
		}
		else if (Player.Instance.GetDashDirection() == new Vector2(-1, -1).normalized)
		{
			if (skeletonAnimation.state.GetCurrent(0).Animation != dashBottomLeftAnimation.Animation)
			{
				skeletonAnimation.state.SetAnimation(0, dashBottomLeftAnimation, true);
			}
		}
		else if (Player.Instance.GetDashDirection() == new Vector2(1, -1).normalized)
		{
			if (skeletonAnimation.state.GetCurrent(0).Animation != dashBottomRightAnimation.Animation)
			{
				skeletonAnimation.state.SetAnimation(0, dashBottomRightAnimation, true);
			}
		}
	}
	private void OnTriggerEnter2D(Collider2D collision)
	{
        if (collision.CompareTag("Player"))
        {
			Trigger();
        }
	}
    private void OnTriggerExit2D(Collider2D collision)
    {
		// An exit while the player is in DASHLOAD is ignored and the item stays active.
		if (collision.CompareTag("Player") && Player.Instance.playerState != Player.PlayerState.DASHLOAD)
		{
			playerOnItem = false;
			// active and locked clear only after 0.25 s, so re-entering at once does not
			// retrigger.
			StartCoroutine(WaitAndDeactivate(0.25f));
			StopAudio();
			if (skeletonAnimation != null)
			{
				skeletonAnimation.state.SetAnimation(0, idleAnimation, true);
			}
		}
	}
	public void Trigger()
    {
        // OnTriggerEnter2D calls this on every player contact; this guard ignores the call while
        // the item is active.
        if (!active)
        {
			playerOnItem = true;
			active = true;
            if (skeletonAnimation != null)
            {
				skeletonAnimation.state.SetAnimation(0, activeAnimation, true);
			}
			Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake("DashShake");
			Player.Instance.RumbleController(0, 0.3f, 0.1f);
			Player.Instance.StartBurstDash();
			// Update keeps applying this snap each frame until WaitAndLock sets locked.
			Player.Instance.SetPlayerPosition(this.transform.position);
			StartCoroutine(WaitAndLock(0.25f));
			PlayAudio();
		}	
    }
	private IEnumerator WaitAndLock(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		locked = true;
		Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake(0);
	}
	private IEnumerator WaitAndDeactivate(float waitTime)
    {
		yield return new WaitForSeconds(waitTime);
		active = false;
		locked = false;
	}
	private void PlayAudio()
    {
		soundEmitter.Play();
	}
	private void StopAudio()
    {
		soundEmitter.Stop();
	}
	private void Spawn()
    {
		// Cancels a pending WaitAndLock or WaitAndDeactivate so it cannot change the flags after
		// this reset.
		StopAllCoroutines();
		active = false;
		locked = false;
		playerOnItem = false;
		skeletonAnimation.state.SetAnimation(0, idleAnimation, true);
    }
	#region Interface Methods
	public void Disable()
	{
	}
	public void DestroyPlatform(Vector3 direction, float force)
	{
	}
	public void Show(string roomID)
	{
		// Only the item whose room matches is shown and reset.
		if (levelIndex == roomID)
		{
			gameObject.SetActive(true);
			Spawn();
		}
	}
	public void Hide(string roomID)
	{
		if (levelIndex != roomID)
		{
			StopAllCoroutines();
			gameObject.SetActive(false);
		}
	}

	public void RestartToStartPosition()
	{
		
	}
	#endregion
}
