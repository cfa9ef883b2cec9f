/*
 * Holds one chapter's save state: best and total results, a continue point with its running time,
 * coins and deaths, and a list of per-level records. AddLevelDeath and AddLevelData create the
 * list on first use, then either update or append the record for a level index. GetLevelData reads
 * a level's time back. Both classes are plain [Serializable] data, so the binary formatter can
 * store them inside SaveData.
 */
using System.Collections.Generic;

[System.Serializable]
public class LevelData
{
    /// <summary>
    /// One record per level index is expected, and the update methods change every record that
    /// matches.
    /// </summary>
    public int levelIndex;
    public float time;
    public int deaths;
}

[System.Serializable]
public class ChapterData
{
    public string name;

    public bool chapterUnlocked;

    public float bestTime = 0;
    public int bestDeaths;
    public bool allCoinsCollected;
    public bool finishedWithoutDying = false;
    public bool finishedUnderChallengeTime = false;
    public float totalTime = 0;
    public int totalDeaths;
    public int coinsCollected;
    public float coinsCollectedPercentage = 0;

    public SerializableVector3 savePosition;
    public bool hasContinue = false;
    public float savedTime;
    public int savedCoins;
    public int savedDeaths;
    public int savedShownCoinsCount;

    public List<LevelData> levelDatas;

    /// <summary>
    /// Records the position and running counters to resume from, and sets hasContinue.
    /// </summary>
    public void SaveChapterStats(SerializableVector3 savePosition, float time, int coins, int deaths, int totalDeaths, int savedShownCoinsCount)
    {
        this.savePosition = savePosition;
        this.savedTime = time;
        this.savedCoins = coins;
        this.savedShownCoinsCount = savedShownCoinsCount;
        savedDeaths = deaths;
        this.totalDeaths = totalDeaths;

        hasContinue = true;
    }

    public ChapterData(int chapterIndex)
    {
        // The index is zero-based, so chapter 0 is named "Chapter_1".
        chapterIndex++;
        name = "Chapter_" + chapterIndex;
    }

    public ChapterData(bool chapterUnlocked, float time, int deaths, int totalDeaths, int coinsCollected, float coinsCollectedPercentage, SerializableVector3 savePosition)
    {
        this.chapterUnlocked = chapterUnlocked;

        bestTime = time;

        // bestDeaths is still 0 in a newly built object, so here this always stores deaths.
        if (deaths < bestDeaths || bestDeaths == 0)
        {
            bestDeaths = deaths;
        }

        if (deaths == 0)
        {
            finishedWithoutDying = true;
        }

        this.totalDeaths = totalDeaths;
        this.coinsCollectedPercentage = coinsCollectedPercentage;
        this.coinsCollected = coinsCollected;
        this.savePosition = savePosition;
    }

    public void AddLevelDeath(int levelIndex)
    {
        bool levelDataFound = false;

        // A null list is created empty, and the branch below then appends the first record with
        // one death.
        if (levelDatas != null)
        {
            for (int i = 0; i < levelDatas.Count; i++)
            {
                if (levelDatas[i].levelIndex == levelIndex)
                {
                    // There is no break, so duplicate records for the same index each get the
                    // death.
                    levelDatas[i].deaths += 1;
                    levelDataFound = true;
                }
            }
        }
        else
        {
            levelDatas = new List<LevelData>();
        }

        if (!levelDataFound)
        {
            LevelData newLevelData = new LevelData();
            newLevelData.levelIndex = levelIndex;
            newLevelData.time = 0;
            newLevelData.deaths = 1;
            levelDatas.Add(newLevelData);
        }
    }

    public void AddLevelData(int levelIndex, float time)
    {
        bool levelDataFound = false;

        if (levelDatas != null)
        {
            for (int i = 0; i < levelDatas.Count; i++)
            {
                if (levelDatas[i].levelIndex == levelIndex)
                {
                    // The stored time is overwritten rather than compared with the new one.
                    levelDatas[i].time = time;
                    levelDataFound = true;
                }
            }
        }
        else
        {
            levelDatas = new List<LevelData>();
        }

        if (!levelDataFound)
        {
            // A record is appended only when none matched; for example, AddLevelData(4, 12.5f) on
            // an empty list yields index 4, time 12.5, deaths 0.
            LevelData newLevelData = new LevelData();
            newLevelData.levelIndex = levelIndex;
            newLevelData.time = time;
            newLevelData.deaths = 0;
            levelDatas.Add(newLevelData);
        }
    }

    public float GetLevelData(int levelIndex)
    {
        // Returns the first matching record's time, or 0 when the list is null or holds no record
        // for the index.
        if (levelDatas != null)
        {
            for (int i = 0; i < levelDatas.Count; i++)
            {
                if (levelDatas[i].levelIndex == levelIndex)
                {
                    return levelDatas[i].time;
                }
            }
        }

        return 0;
    }
}
