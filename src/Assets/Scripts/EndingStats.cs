/*
 * Fills the ending stats screen each time it is enabled, one row per chapter with best time, best
 * deaths, coin percentage and up to three challenge stars. After two real-time seconds, UISubmit
 * opens the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndingStats : MonoBehaviour
{
    [SerializeField] private List<TextMeshProUGUI> chapterBestTimeTexts;
    [SerializeField] private List<TextMeshProUGUI> chapterBestDeathsTexts;
    [SerializeField] private List<TextMeshProUGUI> chapterCoinsPercentageTexts;

    [SerializeField] private List<Image> chapterChallengeStar1;
    [SerializeField] private List<Image> chapterChallengeStar2;
    [SerializeField] private List<Image> chapterChallengeStar3;

    [SerializeField] private Sprite challengeStarCompleted;
    [SerializeField] private Sprite challengeStarNotCompleted;

    private bool takeButtonPress = false;

    void OnEnable()
    {
        UpdateStats();
        StartCoroutine(WaitAndActivateButtonPress());
    }

    void Update()
    {
        if(takeButtonPress && InputController.Instance.GetPlayerInput().GetButtonDown("UISubmit"))
        {
            MenuController.Instance.OpenMainMenu();
        }
    }

    private void UpdateStats()
    {
        // The count of time texts sets the row count, so every other list and chapterDatas need at
        // least that many entries.
        for (int i = 0; i < chapterBestTimeTexts.Count; i++)
        {
            chapterBestTimeTexts[i].text = PlayerStatsHandler.Instance.GetChapterBestTimeText(i);
            chapterBestDeathsTexts[i].text = PlayerStatsHandler.Instance.GetChapterBestDeaths(i);
            chapterCoinsPercentageTexts[i].text = PlayerStatsHandler.Instance.GetChapterCoinsPercentage(i);
            chapterCoinsPercentageTexts[i].text = PlayerStatsHandler.Instance.GetChapterCoinsPercentage(i);

            // Stars count achievements rather than matching them. Dying-free and all coins but
            // over the time limit lights the first two stars.
            int stars = 0;

            // All three are reset first, so a repeat enable shows no stale completed sprite.
            chapterChallengeStar1[i].sprite = challengeStarNotCompleted;
            chapterChallengeStar2[i].sprite = challengeStarNotCompleted;
            chapterChallengeStar3[i].sprite = challengeStarNotCompleted;

            if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[i].finishedWithoutDying)
            {
                stars++;
            }

            if(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[i].allCoinsCollected)
            {
                stars++;
            }
            
            if(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[i].finishedUnderChallengeTime)
            {
                stars++;
            }

            if (stars > 0)
            {
                chapterChallengeStar1[i].sprite = challengeStarCompleted;
            }

            if (stars > 1)
            {
                chapterChallengeStar2[i].sprite = challengeStarCompleted;
            }

            if (stars > 2)
            {
                chapterChallengeStar3[i].sprite = challengeStarCompleted;
            }
        }
    }

    private IEnumerator WaitAndActivateButtonPress()
    {
        // A real-time wait, so a zero time scale doesn't block input.
        yield return new WaitForSecondsRealtime(2);

        takeButtonPress = true;
    }
}
