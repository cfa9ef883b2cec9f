/*
 * Ends a chapter at its final door. The first time a grounded player stays in its trigger, it
 * plays the configured camera cinematic with player control turned off. OpenDoor saves
 * collectibles, clears the continue flag for the current chapter, opens the fitting end screen and
 * opens the door. EndChapter hands over to the player's chapter-end sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;

public class DoorChapterEnd : MonoBehaviour
{
	public int chapterIndex;
	public CinematicTarget[] cinematicTargets;
	public Player.PlayerState playerState;
	public GameObject doorCollider;
	public SkeletonAnimation doorAnimation;
	public AnimationReferenceAsset openDoorAnimationAsset;
	[FMODUnity.EventRef]
	public string doorOpenSound;

	/// <summary>
	/// Set on the first qualifying contact so the cinematic starts only once.
	/// </summary>
	private bool puzzleSolved;

	private void OpenDoor()
	{
		GameManager.Instance.SaveCollectibles();
		if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
		{
			// The chapter comes from GameManager's current index, not from chapterIndex; story and
			// dark-world progress are kept in separate arrays.
			PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].hasContinue = false;
		}
		else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
		{
			PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetCurrentChapterIndex()].hasContinue = false;
		}
		// In the demo, chapter index 2 is checked first in any mode and opens the demo end.
		// Dark-world chapter 0 opens the dark demo end, and every other case opens the normal
		// chapter end.
		if (GameManager.Instance.IsDemo())
		{
			if (GameManager.Instance.GetCurrentChapterIndex() == 2)
			{
				MenuController.Instance.OpenDemoEnd();
			}
			else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD) && GameManager.Instance.GetCurrentChapterIndex() == 0)
			{
				MenuController.Instance.OpenDemoDarkEnd();
			}
			else
			{
				MenuController.Instance.OpenChapterEnd();
			}
		}
		else
		{
			MenuController.Instance.OpenChapterEnd();
		}
		MenuController.Instance.PlayMenuSound(0);
		doorAnimation.AnimationState.SetAnimation(0, openDoorAnimationAsset.Animation, false);
		StartCoroutine(WaitAndPlaySound(1f));
		doorCollider.SetActive(false);
	}
	private void EndChapter()
    {
		Player.Instance.StartChapterEnd();
	}
	private IEnumerator WaitAndActivateMenu(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		GameManager.Instance.SetGameState(GameManager.GameState.INGAMEMENU);
	}
	private IEnumerator WaitAndPlaySound(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
	}
	private void PlayCinematic()
	{
		Player.Instance.SetPlayerState(playerState);
		Player.Instance.CanControlMovement(false);
		Player.Instance.HandleAnimations();
		GameManager.Instance.SetGameState(GameManager.GameState.CINEMATIC);
		// Targets are cleared first so targets from a previous cinematic don't play again.
		ProCamera2DCinematics cinematic = Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
		cinematic.CinematicTargets.Clear();
		cinematic.UseNumericBoundaries = true;
		for (int i = 0; i < cinematicTargets.Length; i++)
		{
			cinematic.CinematicTargets.Add(cinematicTargets[i]);
		}
		cinematic.Play();
	}
	private void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.CompareTag("Player") && !puzzleSolved && Player.Instance.controller.collisions.below)
		{
			puzzleSolved = true;
			PlayCinematic();
		}
	}
}
