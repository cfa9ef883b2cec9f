/*
 * Fills the end-of-chapter results screen each time it is enabled. For story or dark-world mode it
 * shows the heading, time and deaths, plus coins in story mode. Each challenge star is marked as
 * already saved, earned this run, or not earned. It then triggers the completion achievement and
 * stores the run's stats. Focus goes to the next-chapter button only if that chapter is unlocked.
 * The heading is redrawn on MenuController.OnLanguageChanged, subscribed in OnEnable and removed
 * in OnDisable.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;

public class ChapterStatsMenu : MonoBehaviour
{
    [SerializeField]
    GameObject darkWorldLogo;

    [SerializeField]
    Localize chapterTitleLoc;

    [SerializeField]
    TextMeshProUGUI chapterTitle;

    [SerializeField]
    TextMeshProUGUI timeText;

    [SerializeField]
    TextMeshProUGUI collectablesText;

    [SerializeField]
    TextMeshProUGUI deathsText;

    [SerializeField]
    GameObject chapterCompletedSprite;

    [SerializeField]
    GameObject chapterCompletedLoc;

    [SerializeField]
    GameObject timeCrown;

    [SerializeField]
    GameObject coins;

    /// <summary>
    /// Indexed by challenge slot: 0 is time, 1 is deaths, 2 is coins. starAnimations and
    /// challengeBackgrounds use the same order.
    /// </summary>
    [SerializeField]
    TextMeshProUGUI[] missionTexts;

    [SerializeField]
    TextMeshProUGUI challengeTimeText;

    [SerializeField]
    Button nextChapterButton;

    [SerializeField]
    Button backToMenuButton;

    [SerializeField]
    GameObject challengeObject;

    [SerializeField]
    Color notCompletedColor;

    public SkeletonGraphic[] starAnimations;

    [SerializeField]
    Image[] challengeBackgrounds;

    [SerializeField]
    Sprite challengeLockedBG;

    [SerializeField]
    Sprite challengeUnlockedBG;

    /// <summary>
    /// Indexed by chapter index. Chapters beyond its length keep whatever term chapterTitleLoc
    /// already has.
    /// </summary>
    [SerializeField]
    LocalizedString[] chapterStrings;

    [SerializeField]
    LocalizedString[] darkChapterStrings;

    private void OnEnable()
    {
        // Stars are initialized before SetChapterStatsUI sets animations on their AnimationState.
        InitializeAnimations();
        SetChapterStatsUI();
        SetNextChapterButton();

        MenuController.OnLanguageChanged += SetChapterCompletedText;
    }

    private void OnDisable()
    {
        MenuController.OnLanguageChanged -= SetChapterCompletedText;
    }

    void InitializeAnimations() 
    {
        for (int i = 0; i < starAnimations.Length; i++)
        {
            starAnimations[i].Initialize(false);
        }
    }

    private void SetChapterCompletedText()
    {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            darkWorldLogo.SetActive(false);
            // For en-US, the heading is the completed sprite, and the early return skips setting
            // the localized term.
            if (I2.Loc.LocalizationManager.CurrentLanguageCode == "en-US")
            {
                chapterCompletedSprite.SetActive(true);
                chapterCompletedLoc.SetActive(false);
                return;
            }
            chapterCompletedSprite.SetActive(false);
            chapterCompletedLoc.SetActive(true);
            if (GameManager.Instance.GetCurrentChapterIndex() < chapterStrings.Length)
            {
                chapterTitleLoc.SetTerm(chapterStrings[GameManager.Instance.GetCurrentChapterIndex()].mTerm);
            }
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            chapterCompletedSprite.SetActive(false);
            // For en-US in dark-world mode, the dark world logo replaces the text heading.
            if (I2.Loc.LocalizationManager.CurrentLanguageCode == "en-US")
            {
                chapterCompletedLoc.SetActive(false);
                darkWorldLogo.SetActive(true);
                return;
            }
            darkWorldLogo.SetActive(false);
            chapterCompletedLoc.SetActive(true);
            if (GameManager.Instance.GetCurrentChapterIndex() < darkChapterStrings.Length)
            {
                chapterTitleLoc.SetTerm(darkChapterStrings[GameManager.Instance.GetCurrentChapterIndex()].mTerm);
            }
        }
    }

    private void SetChapterStatsUI()
    {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            SetChapterCompletedText();
            timeText.text = PlayerStatsHandler.Instance.FormatTimer(PlayerStatsHandler.Instance.GetCurrentChapterTime(), false);
            coins.SetActive(true);
            challengeBackgrounds[2].gameObject.SetActive(true);
            // Shows collected coins over the size of GameManager.coins, for example "12 / 15".
            collectablesText.text = PlayerStatsHandler.Instance.GetCoinsCollected() + " / " + GameManager.Instance.coins.Count;
            // Achievement IDs are 1-based, so chapter index 0 triggers "ACH_COMPLETE_CHAPTER1".
            GamePlatformHandler.Instance.TriggerAchievement("ACH_COMPLETE_CHAPTER" + (GameManager.Instance.GetCurrentChapterIndex() + 1));
            deathsText.text = PlayerStatsHandler.Instance.GetCurrentChapterDeathCount().ToString();
            // The crown shows for a new best or when no best is stored (0). For example, time 95
            // against best 100 shows it. The comparison must come before SetNewChapterStats at the
            // end, or the best read here could already include this run.
            if (PlayerStatsHandler.Instance.GetCurrentChapterTime() < PlayerStatsHandler.Instance.GetCurrentChapterBestTime()
                || PlayerStatsHandler.Instance.GetCurrentChapterBestTime() == 0)
            {
                timeCrown.SetActive(true);
            }
            else
            {
                timeCrown.SetActive(false);
            }
            challengeObject.SetActive(true);
           
            challengeTimeText.text = PlayerStatsHandler.Instance.FormatTimer(GameManager.Instance.chapterInfo.chapterInfos[GameManager.Instance.GetCurrentChapterIndex()].challengeTime, false);

            // Each slot has three states. A saved flag shows the static completed star. Passing
            // the check this run shows a looping rotating star. Otherwise the star is marked not
            // completed in the muted color.
            if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].finishedUnderChallengeTime)
            {
                missionTexts[0].color = Color.yellow;
                starAnimations[0].AnimationState.SetAnimation(0, "Star_Idl_Completed", false);
                challengeBackgrounds[0].sprite = challengeUnlockedBG;
                challengeTimeText.color = Color.yellow;
            }
            else if (ChallengeHandler.Instance.CheckTimeChallenge(GameManager.Instance.GetCurrentChapterIndex(), PlayerStatsHandler.Instance.GetCurrentChapterTime()))
            {
                missionTexts[0].color = Color.yellow;
                starAnimations[0].AnimationState.SetAnimation(0, "Star_Rotate", true);
                challengeBackgrounds[0].sprite = challengeUnlockedBG;
                challengeTimeText.color = Color.yellow;
            }
            else
            {
                missionTexts[0].color = notCompletedColor;
                starAnimations[0].AnimationState.SetAnimation(0, "Star_Idl_NotCompleted", false);
                challengeBackgrounds[0].sprite = challengeLockedBG;
                challengeTimeText.color = notCompletedColor;
            }

            if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].finishedWithoutDying)
            {
                missionTexts[1].color = Color.yellow;
                starAnimations[1].AnimationState.SetAnimation(0, "Star_Idl_Completed", false);
                challengeBackgrounds[1].sprite = challengeUnlockedBG;
            }
            else if (ChallengeHandler.Instance.CheckDeathChallenge(PlayerStatsHandler.Instance.GetCurrentChapterDeathCount()))
            {
                missionTexts[1].color = Color.yellow;
                starAnimations[1].AnimationState.SetAnimation(0, "Star_Rotate", true);
                challengeBackgrounds[1].sprite = challengeUnlockedBG;
            }
            else
            {
                missionTexts[1].color = notCompletedColor;
                starAnimations[1].AnimationState.SetAnimation(0, "Star_Idl_NotCompleted", false);
                challengeBackgrounds[1].sprite = challengeLockedBG;
            }

            if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].allCoinsCollected)
            {
                missionTexts[2].color = Color.yellow;
                starAnimations[2].Initialize(false);

                starAnimations[2].AnimationState.SetAnimation(0, "Star_Idl_Completed", false);
                challengeBackgrounds[2].sprite = challengeUnlockedBG;
            }
            else if (ChallengeHandler.Instance.CheckCoinsChallenge(PlayerStatsHandler.Instance.GetCoinsCollected()))
            {
                missionTexts[2].color = Color.yellow;

                starAnimations[2].AnimationState.SetAnimation(0, "Star_Rotate", true);
                challengeBackgrounds[2].sprite = challengeUnlockedBG;
            }
            else
            {
                missionTexts[2].color = notCompletedColor;
                starAnimations[2].AnimationState.SetAnimation(0, "Star_Idl_NotCompleted", false);
                challengeBackgrounds[2].sprite = challengeLockedBG;
            }
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            SetChapterCompletedText();
            timeText.text = PlayerStatsHandler.Instance.FormatTimer(PlayerStatsHandler.Instance.GetCurrentChapterTime(), false);
            coins.SetActive(false);
            // Dark-world chapters have no coin challenge, so the coin slot and its background are
            // hidden.
            challengeBackgrounds[2].gameObject.SetActive(false);
            deathsText.text = PlayerStatsHandler.Instance.GetCurrentChapterDeathCount().ToString();
            GamePlatformHandler.Instance.TriggerAchievement("ACH_COMPLETE_DARKCHAPTER" + (GameManager.Instance.GetCurrentChapterIndex() + 1));

            challengeTimeText.text = PlayerStatsHandler.Instance.FormatTimer(GameManager.Instance.chapterInfo.darkChapterInfos[GameManager.Instance.GetCurrentChapterIndex()].challengeTime, false);

            if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetCurrentChapterIndex()].finishedUnderChallengeTime)
            {
                missionTexts[0].color = Color.yellow;
                starAnimations[0].AnimationState.SetAnimation(0, "Star_Idl_Completed", false);
                challengeBackgrounds[0].sprite = challengeUnlockedBG;
                challengeTimeText.color = Color.yellow;
            }
            else if (ChallengeHandler.Instance.CheckTimeChallenge(GameManager.Instance.GetCurrentChapterIndex(), PlayerStatsHandler.Instance.GetCurrentChapterTime()))
            {
                missionTexts[0].color = Color.yellow;
                starAnimations[0].AnimationState.SetAnimation(0, "Star_Rotate", true);
                challengeBackgrounds[0].sprite = challengeUnlockedBG;
                challengeTimeText.color = Color.yellow;
            }
            else
            {
                missionTexts[0].color = notCompletedColor;
                starAnimations[0].AnimationState.SetAnimation(0, "Star_Idl_NotCompleted", false);
                challengeBackgrounds[0].sprite = challengeLockedBG;
                challengeTimeText.color = notCompletedColor;
            }

            if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetCurrentChapterIndex()].finishedWithoutDying)
            {
                missionTexts[1].color = Color.yellow;
                starAnimations[1].AnimationState.SetAnimation(0, "Star_Idl_Completed", false);
                challengeBackgrounds[1].sprite = challengeUnlockedBG;
            }
            else if (ChallengeHandler.Instance.CheckDeathChallenge(PlayerStatsHandler.Instance.GetCurrentChapterDeathCount()))
            {
                missionTexts[1].color = Color.yellow;
                starAnimations[1].AnimationState.SetAnimation(0, "Star_Rotate", true);
                challengeBackgrounds[1].sprite = challengeUnlockedBG;
            }
            else
            {
                missionTexts[1].color = notCompletedColor;
                starAnimations[1].AnimationState.SetAnimation(0, "Star_Idl_NotCompleted", false);
                challengeBackgrounds[1].sprite = challengeLockedBG;
            }

            challengeObject.SetActive(true);
            if (PlayerStatsHandler.Instance.GetCurrentChapterTime() < PlayerStatsHandler.Instance.GetCurrentDarkChapterBestTime()
                || PlayerStatsHandler.Instance.GetCurrentDarkChapterBestTime() == 0)
            {
                timeCrown.SetActive(true);
            }
            else
            {
                timeCrown.SetActive(false);
            }
        }

        // Runs after all comparisons above, so they read the stats from before this run.
        PlayerStatsHandler.Instance.SetNewChapterStats(GameManager.Instance.GetCurrentChapterIndex());
    }

    private void SetNextChapterButton()
    {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            // The Count check keeps the next index in range. For index 2 of three chapters, 3 > 3
            // is false, so the back button gets focus.
            if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas.Count > GameManager.Instance.GetCurrentChapterIndex() + 1 && PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex() + 1].chapterUnlocked)
            {
                nextChapterButton.OnDeselect(null);
                backToMenuButton.OnDeselect(null);
                nextChapterButton.interactable = true;
                // Selecting the other button first makes the second SetSelectedGameObject a real
                // change, because the EventSystem ignores selecting the object it already has.
                EventSystem.current.SetSelectedGameObject(backToMenuButton.gameObject);
                EventSystem.current.SetSelectedGameObject(nextChapterButton.gameObject);
                nextChapterButton.OnSelect(null);
            }
            else
            {
                nextChapterButton.OnDeselect(null);
                backToMenuButton.OnDeselect(null);
                EventSystem.current.SetSelectedGameObject(nextChapterButton.gameObject);
                EventSystem.current.SetSelectedGameObject(backToMenuButton.gameObject);
                backToMenuButton.OnSelect(null);
                // Made non-interactable only after focus has moved to the back button.
                nextChapterButton.interactable = false;
            }
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas.Count > GameManager.Instance.GetCurrentChapterIndex() + 1 && PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetCurrentChapterIndex() + 1].chapterUnlocked)
            {
                nextChapterButton.OnDeselect(null);
                backToMenuButton.OnDeselect(null);
                nextChapterButton.interactable = true;
                EventSystem.current.SetSelectedGameObject(backToMenuButton.gameObject);
                EventSystem.current.SetSelectedGameObject(nextChapterButton.gameObject);
                nextChapterButton.OnSelect(null);
            }
            else
            {
                nextChapterButton.OnDeselect(null);
                backToMenuButton.OnDeselect(null);
                EventSystem.current.SetSelectedGameObject(nextChapterButton.gameObject);
                EventSystem.current.SetSelectedGameObject(backToMenuButton.gameObject);
                backToMenuButton.OnSelect(null);
                nextChapterButton.interactable = false;
            }
        }
    }
}
