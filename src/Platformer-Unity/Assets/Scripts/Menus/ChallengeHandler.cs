/*
 * Checks a chapter's three challenges: a time limit, no deaths, and at least as many coins as
 * GameManager lists. The first instance becomes Instance and later ones destroy their GameObject.
 */
using UnityEngine;

public class ChallengeHandler : MonoBehaviour
{
    public static ChallengeHandler Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool CheckTimeChallenge(int chapterIndex, float time)
    {
        // In dark-world mode the limit comes from the dark chapter table, otherwise from the
        // normal one; chapterIndex must be a valid index into that array.
        ChapterInfo.ChapterInfoData[] infos = GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD)
            ? GameManager.Instance.chapterInfo.darkChapterInfos
            : GameManager.Instance.chapterInfo.chapterInfos;
        // A time exactly equal to the limit passes.
        return time <= infos[chapterIndex].challengeTime;
    }

    public bool CheckDeathChallenge(int deaths)
    {
        return deaths == 0;
    }

    public bool CheckCoinsChallenge(int coins)
    {
        return coins >= GameManager.Instance.coins.Count;
    }
}
