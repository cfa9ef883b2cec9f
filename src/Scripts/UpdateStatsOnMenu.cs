/*
 * Fills a chapter's menu entry with its best time, death total and coin percentage from
 * PlayerStatsHandler each time it is enabled, showing dashes for a chapter with no recorded time.
 */
using System;
using TMPro;
using UnityEngine;

public class UpdateStatsOnMenu : MonoBehaviour
{
    public int chapterIndex;
    public TextMeshProUGUI chapterTimeText;
    public TextMeshProUGUI deathCountText;
    public TextMeshProUGUI highScoreText;
    public TextMeshProUGUI collectablesText;
    /// <summary>
    /// Best time this component has already flagged as a high score; it is held only in this
    /// instance.
    /// </summary>
    private float lastHighScoreTime;

    private void Awake()
    {
        chapterTimeText.text = "-";
        deathCountText.text = "-";
        collectablesText.text = "-";
    }

    private void OnEnable()
    {
        GetStats();
    }

    private void GetStats()
    {
        highScoreText.gameObject.SetActive(false);
        float time = PlayerStatsHandler.Instance.GetChapterBestTime(chapterIndex);
        // Only get time if has completed chapter before
        if (time != 0)
        {
            TimeSpan t = TimeSpan.FromSeconds(time);
            // Minutes, two-digit seconds and hundredths: 125.678 s gives 2 min 5 s 678 ms, shown
            // as "2:05.67".
            string newTimer = string.Format("{0}:{1:00}.{2:00}", (int)t.TotalMinutes, t.Seconds, t.Milliseconds / 10);
            deathCountText.text = PlayerStatsHandler.Instance.GetChapterTotalDeaths(chapterIndex);
            collectablesText.text = PlayerStatsHandler.Instance.GetChapterCoinsPercentage(chapterIndex);
            if (chapterTimeText.text != newTimer)
            {
                // Only update the time when it is different
                chapterTimeText.text = newTimer;
                // High score text
                if (time < lastHighScoreTime || lastHighScoreTime == 0)
                {
                    highScoreText.gameObject.SetActive(true);
                    lastHighScoreTime = time;
                }
            }
        } else
        {
            chapterTimeText.text = "-";
            deathCountText.text = "-";
            collectablesText.text = "-";
        }
    }
}
