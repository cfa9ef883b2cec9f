/*
 * Drives one chapter tile on the chapter select screen, reading its unlock flag and stats from the
 * current save file's chapterDatas or darkChapterDatas entry at chapterIndex, depending on
 * isDarkChapter. EventSystem select and deselect events route to OnSelect and DeSelect. These swap
 * sprites, toggle the stats panel, lock and fade, set the animator's selected flag, and OnSelect
 * also reports the index to the parent ChapterSelect. OnPress either starts the chapter by setting
 * game mode and selected chapter, or, for a locked dark chapter with enough coins, unlocks it in
 * the save and reselects the tile. chapterStartOpen, set when a story chapter is started, makes
 * select and deselect leave a story tile's visuals untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using Spine;
using Spine.Unity;
using FMODUnity;

/// <summary>
/// Concrete subclass so Unity can serialize an int-carrying UnityEvent in the inspector, since
/// generic UnityEvent&lt;int&gt; fields are not serialized directly.
/// </summary>
[Serializable]
public class MyIntEvent : UnityEvent<int>
{
}

public class SelectChapterButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
	/// <summary>
	/// Index into the current save's chapterDatas, or into darkChapterDatas when isDarkChapter is
	/// set.
	/// </summary>
	[SerializeField] private int chapterIndex;
	[SerializeField] private bool isDarkChapter;
	[SerializeField] private GameObject chapterStats;
	[SerializeField] private GameObject chapterLock;
	[SerializeField] private SkeletonGraphic lockAnimation;
	/// <summary>
	/// A locked dark chapter opens on press once the save slot's collected coins reach this amount.
	/// </summary>
	[SerializeField] private int coinAmountToUnlock = 100;
	[SerializeField] private TextMeshProUGUI bestTimeText;
	[SerializeField] private TextMeshProUGUI coinsCollectedText;
	[SerializeField] private TextMeshProUGUI deathCountText;
	[SerializeField] private Image chapterImage;
	[SerializeField] private Image chapterSelectIndicator;
	[SerializeField] private Image blackFadeImage;
	[SerializeField] private Image[] challengeStars;
	[SerializeField] private Sprite challengeStarCompletedSprite;
	[SerializeField] private Sprite challengeStarNotSprite;
	[SerializeField] private Sprite selectedSprite;
	[SerializeField] private Sprite notSelectedSprite;
	[SerializeField] private Sprite lockedSelectedSprite;
	[SerializeField] private Sprite lockedNotSelectedSprite;
	[SerializeField] private Sprite selectedIndicatorSprite;
	[SerializeField] private Sprite notSelectedIndicatorSprite;
	[SerializeField] private Sprite lockedIndicatorSprite;
	[SerializeField] private Sprite lockedNotSelectedIndicatorSprite;
	[EventRef] public string lockOpenSound;
	public UnityEvent onSelect;
	public UnityEvent onPress;

	private ChapterSelect chapterSelect;

	private Animator buttonAnimator;
	private bool isSelected;
	private bool unlocked;
	/// <summary>
	/// Set when a story chapter is started from this tile; while set, the story branches of
	/// OnSelect and DeSelect leave sprites, stats and animator alone.
	/// </summary>
	private bool chapterStartOpen;

	private void Awake()
	{
		// Looked up once here; OnSelect reports the chapter index to this parent.
		chapterSelect = GetComponentInParent<ChapterSelect>();
		if (buttonAnimator == null)
		{
			buttonAnimator = GetComponent<Animator>();
		}

		chapterStartOpen = false;
	}

	/// <summary>
	/// Fills the stats panel from the save file; a zero best time, coin percentage or death count
	/// is shown as "-" rather than a formatted zero.
	/// </summary>
	public void SetInfo()
	{
		if (bestTimeText)
		{
			if (isDarkChapter)
			{
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].bestTime == 0)
				{
					bestTimeText.text = "-";
				}
				else
				{
					bestTimeText.text = PlayerStatsHandler.Instance.FormatTotalTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].bestTime, false);
				}
			}
			else
			{
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestTime == 0)
				{
					bestTimeText.text = "-";
				}
				else
				{
					bestTimeText.text = PlayerStatsHandler.Instance.FormatTotalTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestTime, false);
				}
			}
		}

		if (coinsCollectedText && !isDarkChapter)
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].coinsCollectedPercentage == 0)
			{
				coinsCollectedText.text = "-";
			}
			else
			{
				coinsCollectedText.text = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].coinsCollectedPercentage.ToString() + " %";
			}
		}

		if (deathCountText)
		{
			if (isDarkChapter)
			{
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].totalDeaths == 0)
				{
					deathCountText.text = "-";
				}
				else
				{
					deathCountText.text = PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].totalDeaths.ToString();
				}
			}
			else
			{
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].totalDeaths == 0)
				{
					deathCountText.text = "-";
				}
				else
				{
					deathCountText.text = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].totalDeaths.ToString();
				}
			}
		}

		// Stars fill in order by how many challenges are done, not by which one: a story chapter
		// with only the all-coins challenge done lights star 0, not star 1. Dark chapters use two
		// stars and story chapters three, so the array needs at least that many entries.
		if (challengeStars.Length > 0)
		{
			int bonusCount = 0;
			if (isDarkChapter)
			{
				challengeStars[0].sprite = challengeStarNotSprite;
				challengeStars[1].sprite = challengeStarNotSprite;
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].finishedWithoutDying)
				{
					bonusCount++;
				}
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].finishedUnderChallengeTime)
				{
					bonusCount++;
				}

				if (bonusCount > 0)
				{
					challengeStars[0].sprite = challengeStarCompletedSprite;
				}
				if (bonusCount > 1)
				{
					challengeStars[1].sprite = challengeStarCompletedSprite;
				}
			}
			else
			{
				challengeStars[0].sprite = challengeStarNotSprite;
				challengeStars[1].sprite = challengeStarNotSprite;
				challengeStars[2].sprite = challengeStarNotSprite;
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].finishedWithoutDying)
				{
					bonusCount++;
				}
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].allCoinsCollected)
				{
					bonusCount++;
				}
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].finishedUnderChallengeTime)
				{
					bonusCount++;
				}

				if (bonusCount > 0)
				{
					challengeStars[0].sprite = challengeStarCompletedSprite;
				}
				if (bonusCount > 1)
				{
					challengeStars[1].sprite = challengeStarCompletedSprite;
				}
				if (bonusCount > 2)
				{
					challengeStars[2].sprite = challengeStarCompletedSprite;
				}
			}
		}
	}

	public void SetIsSelected(bool chapterIsSelected)
	{
		isSelected = chapterIsSelected;
	}

	public void OnSelect(BaseEventData eventData)
	{
		OnSelect();
	}

	/// <summary>
	/// Only acts for dark chapters already flagged unlocked in the save; it hides the lock and
	/// refreshes stats, and shows the stats and selected indicator if the tile is currently
	/// selected.
	/// </summary>
	public void UnlockChapter()
	{
		if (isDarkChapter && PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].chapterUnlocked)
		{
			if (isSelected)
			{
				chapterStats.SetActive(true);
				blackFadeImage.enabled = false;
				chapterSelectIndicator.sprite = selectedIndicatorSprite;
			}
			chapterLock.SetActive(false);
			unlocked = true;
			chapterImage.sprite = notSelectedSprite;
			SetInfo();
		}
	}

	IEnumerator WaitLockAnimationToFinishAndUnlockChapter()
	{
		// The realtime wait runs even with time scale at zero; it reselects the tile 0.3 seconds
		// before the lock-open animation on track 0 ends, so a 1.0 s animation reselects after 0.7
		// s.
		yield return new WaitForSecondsRealtime(lockAnimation.AnimationState.GetCurrent(0).Animation.Duration - 0.3f);
		OnSelect();
	}

	/// <summary>
	/// Reached from the EventSystem overload, the lock coroutine and OnPress; the animator is
	/// fetched again here in case Awake has not run yet.
	/// </summary>
	public void OnSelect()
	{
		if (buttonAnimator == null)
		{
			buttonAnimator = GetComponent<Animator>();
		}

		SetIsSelected(true);

		// Dark tiles refresh on every select; the lock shows only while a locked dark tile is
		// selected, since DeSelect hides it again.
		if (isDarkChapter)
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].chapterUnlocked)
			{
				chapterStats.SetActive(true);
				chapterLock.SetActive(false);
				unlocked = true;

				chapterImage.sprite = selectedSprite;
				chapterSelectIndicator.sprite = selectedIndicatorSprite;

				SetInfo();
			}
			else
			{
				unlocked = false;
				chapterLock.SetActive(true);

				chapterImage.sprite = lockedSelectedSprite;
				chapterSelectIndicator.sprite = lockedIndicatorSprite;
				chapterStats.SetActive(false);
			}
		}
		else
		{
			// Story tiles skip this refresh on the first select after being pressed, keeping their
			// current look.
			if (!chapterStartOpen)
			{
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].chapterUnlocked)
				{
					chapterStats.SetActive(true);
					unlocked = true;

					chapterImage.sprite = selectedSprite;
					chapterSelectIndicator.sprite = selectedIndicatorSprite;

					SetInfo();
				}
				else
				{
					unlocked = false;

					chapterImage.sprite = lockedSelectedSprite;
					chapterSelectIndicator.sprite = lockedIndicatorSprite;
					chapterStats.SetActive(false);
				}
			}
		}
		buttonAnimator.SetBool("selected", true);
		blackFadeImage.enabled = false;
		chapterStartOpen = false;

		onSelect.Invoke();
		chapterSelect.SetSelection(chapterIndex);
		// Moving to the last sibling draws this tile on top of the other UI elements under the
		// same parent.
		transform.SetAsLastSibling();
	}

	public void OnDeselect(BaseEventData data)
	{
		DeSelect();
	}

	/// <summary>
	/// Story tiles keep their look while chapterStartOpen is set; dark tiles always switch to the
	/// unselected sprites with the fade shown.
	/// </summary>
	public void DeSelect()
	{
		if (buttonAnimator == null)
		{
			buttonAnimator = GetComponent<Animator>();
		}

		SetIsSelected(false);

		if (isDarkChapter)
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].chapterUnlocked)
			{
				chapterImage.sprite = notSelectedSprite;
				chapterSelectIndicator.sprite = notSelectedIndicatorSprite;
				chapterStats.SetActive(false);
				chapterLock.SetActive(false);
			}
			else
			{
				chapterImage.sprite = lockedNotSelectedSprite;
				chapterSelectIndicator.sprite = lockedNotSelectedIndicatorSprite;
				chapterStats.SetActive(false);
				chapterLock.SetActive(false);
			}
			blackFadeImage.enabled = true;
			buttonAnimator.SetBool("selected", false);
		}
		else
		{
			if (!chapterStartOpen)
			{
				if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].chapterUnlocked)
				{
					chapterImage.sprite = notSelectedSprite;
					chapterSelectIndicator.sprite = notSelectedIndicatorSprite;
					chapterStats.SetActive(false);
				}
				else
				{
					chapterImage.sprite = lockedNotSelectedSprite;
					chapterSelectIndicator.sprite = lockedNotSelectedIndicatorSprite;
					chapterStats.SetActive(false);
				}

				blackFadeImage.enabled = true;
				buttonAnimator.SetBool("selected", false);
			}
		}

	}

	/// <summary>
	/// Unlocked chapters set game mode and selected chapter, then raise onPress. A locked dark
	/// chapter with enough coins is only unlocked and reselected here, without onPress, and with
	/// too few coins nothing happens.
	/// </summary>
	public void OnPress()
	{
		if (isDarkChapter)
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].chapterUnlocked)
			{
				GameManager.Instance.SetGameMode(GameManager.GameMode.DARKWORLD);
				GameManager.Instance.SetSelectedChapter(chapterIndex);
				onPress.Invoke();
			}
			else
			{
				if (PlayerDataHandler.Instance.GetCoinsCollected(PlayerDataHandler.Instance.GetCurrentSaveSlot()) >= coinAmountToUnlock)
				{
					PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].chapterUnlocked = true;
					if (lockAnimation != null)
					{
						lockAnimation.AnimationState.SetAnimation(0, "Lock_Open", false);
						// With a lock animation the tile reselects when the animation nearly
						// finishes; without one it reselects at once to show the unlocked state.
						StartCoroutine(WaitLockAnimationToFinishAndUnlockChapter());
					}
					else
					{
						OnSelect();
					}
					RuntimeManager.PlayOneShot(lockOpenSound, transform.position);

					// Dark chapters 0 to 2 are checked by fixed index, so darkChapterDatas needs
					// at least three entries here.
					if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[0].chapterUnlocked && PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[1].chapterUnlocked && PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[2].chapterUnlocked)
					{
						GamePlatformHandler.Instance.TriggerAchievement("ACH_UNLOCK_ALL_DARKCHAPTERS");
					}
				}
			}
		}
		else
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].chapterUnlocked)
			{
				GameManager.Instance.SetGameMode(GameManager.GameMode.STORY);
				GameManager.Instance.SetSelectedChapter(chapterIndex);
				// Makes the next OnSelect and every DeSelect skip the story visual update until
				// OnSelect or DeSelectOnOpeningMenu clears it.
				chapterStartOpen = true;
				onPress.Invoke();
			}
		}
	}

	/// <summary>
	/// Requires all coins in story chapters 0, 1 and 2; it then sets this tile's dark chapter
	/// unlocked in the save, and UnlockChapter updates the tile only if it is a dark chapter.
	/// </summary>
	public void CheckIfChapterUnlocked()
	{
		if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[0].allCoinsCollected && PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[1].allCoinsCollected && PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[2].allCoinsCollected)
		{

			PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].chapterUnlocked = true;
			UnlockChapter();
		}
	}

	/// <summary>
	/// Resets the tile to the unselected look when the menu opens, clearing chapterStartOpen so
	/// story tiles are no longer skipped; the lock animation object is shown only on locked dark
	/// tiles.
	/// </summary>
	public void DeSelectOnOpeningMenu()
	{
		if (buttonAnimator == null)
		{
			buttonAnimator = GetComponent<Animator>();
		}

		chapterStartOpen = false;

		if (isDarkChapter)
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].chapterUnlocked)
			{
				chapterImage.sprite = notSelectedSprite;
				chapterSelectIndicator.sprite = notSelectedIndicatorSprite;
				chapterStats.SetActive(false);
				chapterLock.SetActive(false);
				if (lockAnimation != null)
				{
					lockAnimation.gameObject.SetActive(false);
				}
			}
			else
			{
				chapterImage.sprite = lockedNotSelectedSprite;
				chapterSelectIndicator.sprite = lockedNotSelectedIndicatorSprite;
				chapterStats.SetActive(false);
				chapterLock.SetActive(false);
				if (lockAnimation != null)
				{
					lockAnimation.gameObject.SetActive(true);
				}
			}
			blackFadeImage.enabled = true;
			buttonAnimator.SetBool("selected", false);
		}
		else
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].chapterUnlocked)
			{
				chapterImage.sprite = notSelectedSprite;
				chapterSelectIndicator.sprite = notSelectedIndicatorSprite;
				chapterStats.SetActive(false);
			}
			else
			{
				chapterImage.sprite = lockedNotSelectedSprite;
				chapterSelectIndicator.sprite = lockedNotSelectedIndicatorSprite;
				chapterStats.SetActive(false);
			}

			blackFadeImage.enabled = true;
			buttonAnimator.SetBool("selected", false);
		}
	}
}
