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
            string newTimer = string.Format("{0}:{1:00}.{2:00}", t.Minutes, t.Seconds, t.Milliseconds / 10);
            if (chapterTimeText.text != newTimer)
            {
                // Only update stats when they are different
                chapterTimeText.text = newTimer;
                deathCountText.text = PlayerStatsHandler.Instance.GetChapterTotalDeaths(chapterIndex);
                collectablesText.text = PlayerStatsHandler.Instance.GetChapterCoinsPercentage(chapterIndex);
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
        }
    }
}
