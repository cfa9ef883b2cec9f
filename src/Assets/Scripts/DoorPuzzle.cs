/*
 * A door that opens once every KeyItem below it is collected. When a grounded player stays in its
 * trigger with all keys collected, it plays the camera cinematic once. OpenDoor saves collectibles
 * and chapter stats, opens the door and plays its sound after a second. EndChapterAndOpenMainMenu
 * moves to CHAPTEREND and opens the main menu a second later.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class DoorPuzzle : MonoBehaviour
{
	public int chapterIndex;
	public CinematicTarget[] cinematicTargets;
	public Player.PlayerState playerState;
	public GameObject doorCollider;
	public SkeletonAnimation doorAnimation;
	public AnimationReferenceAsset openDoorAnimationAsset;
	[EventRef]
	public string doorOpenSound;

	private KeyItem[] keyItems;
	private bool puzzleSolved;

	private void Start()
	{
		// Keys are gathered once at Start, so keys added later are not counted.
		keyItems = GetComponentsInChildren<KeyItem>();
	}
	/// <summary>
	/// Returns false at the first uncollected key; with no KeyItem children it returns true.
	/// </summary>
	private bool CheckIfPuzzleSolved()
	{
		for (int i = 0; i < keyItems.Length; i++)
		{
			if (!keyItems[i].isCollected)
			{
				return false;
			}
		}
		return true;
	}
	private void OpenDoor()
	{
		GameManager.Instance.SaveCollectibles();
		PlayerStatsHandler.Instance.SetNewChapterStats(chapterIndex);
		doorAnimation.AnimationState.SetAnimation(0, openDoorAnimationAsset.Animation, false);
		StartCoroutine(WaitAndPlaySound(1f));
		doorCollider.SetActive(false);
	}
	private void EndChapter()
	{
		StartCoroutine(EndChapterAndOpenMainMenu());
	}
	private IEnumerator EndChapterAndOpenMainMenu()
    {
		
		GameManager.Instance.SwitchToGameMode();
		GameManager.Instance.SetGameState(GameManager.GameState.CHAPTEREND);
		yield return new WaitForSeconds(1f);
		MenuController.Instance.OpenMainMenu();
	}
	private IEnumerator WaitAndPlaySound(float waitTime)
    {
		yield return new WaitForSeconds(waitTime);
		AudioUtils.Play(doorOpenSound, transform.position);
	}
	private void PlayCinematic()
	{
		Player.Instance.SetPlayerState(playerState);
		ProCamera2DCinematics cinematic = Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
		cinematic.CinematicTargets.Clear();
		for (int i = 0; i < cinematicTargets.Length; i++)
        {
			cinematic.CinematicTargets.Add(cinematicTargets[i]);
		}
		cinematic.Play();
	}
	private void OnTriggerStay2D(Collider2D collision)
	{
		// puzzleSolved is tested before the key scan, so after the first success the scan no
		// longer runs each frame.
		if (collision.CompareTag("Player") && !puzzleSolved && CheckIfPuzzleSolved() && Player.Instance.controller.collisions.below)
		{
			puzzleSolved = true;
			PlayCinematic();
		}
	}
}
