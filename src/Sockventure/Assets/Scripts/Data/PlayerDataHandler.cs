/*
 * Keeps the list of save slots in memory, tracks which slot is selected, and turns gameplay
 * results into per-chapter records for that slot. Awake sets up the static Instance, then calls
 * the save system's load with the file name and selects slot 0. After that, every getter and
 * setter works on saveSlots[currentSaveSlot] unless it takes a slot argument. The result setters
 * pick the story or dark-world chapter list from the current game mode, keep best values or add
 * totals, and end with SaveGame. SaveGame plays the UI save animation and passes the whole slot
 * list to the save system. The reset methods replace slot contents but do not write the file
 * themselves.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class PlayerDataHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance removes only its own component.
    /// </summary>
    public static PlayerDataHandler Instance;

    /// <summary>
    /// Name handed to both SaveSystem.Load and SaveSystem.Save, so changing it points loads and
    /// saves at a different file.
    /// </summary>
    public string saveFileName = "/sockventure_savedata.dat";
    /// <summary>
    /// Indexed directly by slot number; ResetAllData writes indexes 0 to 2, so the list needs at
    /// least three entries before that call.
    /// </summary>
    public List<SaveData> saveSlots;
    /// <summary>
    /// Filled in Awake with each entry of saveSlots, in order, before the load call runs.
    /// </summary>
    private List<SaveData> emptySaveSlots = new List<SaveData>();
    /// <summary>
    /// Index into saveSlots used by almost every method here; nothing checks it against the list
    /// size, so an out-of-range value throws on the next list access.
    /// </summary>
    private int currentSaveSlot = 0;

    /// <summary>
    /// Found on the same GameObject in Awake and used to publish the player name as a localization
    /// parameter.
    /// </summary>
    private LocalizationParamsManager localizationParamsManager;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        // set empty save slots to default
        for (int i = 0; i < saveSlots.Count; i++)
        {
            emptySaveSlots.Add(saveSlots[i]);
        }

        LoadSaveSlots();

        localizationParamsManager = GetComponent<LocalizationParamsManager>();
    }

    #region Public Voids

    public void SetSelectedSaveSlot(int saveSlot)
    {
        currentSaveSlot = saveSlot;
    }

    /// <summary>
    /// Calls SaveSystem.Load with the save file name and then selects slot 0, so after loading the
    /// first slot is the active one.
    /// </summary>
    public void LoadSaveSlots()
    {
        SaveSystem.Load(saveFileName);

        SetSelectedSaveSlot(0);
    }

    public void SwitchSaveSlot(int saveSlot)
    {
        SetSelectedSaveSlot(saveSlot);
    }

    /// <summary>
    /// Marks every story chapter of the selected slot unlocked, leaves dark-world chapters as they
    /// are, and writes nothing until SaveGame runs.
    /// </summary>
    public void UnlockAllChapters()
    {
        for (int i = 0; i < saveSlots[currentSaveSlot].chapterDatas.Count; i++)
        {
            saveSlots[currentSaveSlot].chapterDatas[i].chapterUnlocked = true;
        }
    }

    /// <summary>
    /// Plays the UI save animation first, then writes all slots, not only the selected one, to the
    /// save file.
    /// </summary>
    public void SaveGame()
    {
        UIHandler.Instance.PlaySaveAnimation();
        SaveSystem.Save(saveSlots, saveFileName);
    }

    public void SaveGameToCloud()
    {
    }

    public void ResetSaveFile()
    {
        // Builds a fresh SaveData for the selected index, then switches the game mode to story;
        // the file keeps the old data until the next SaveGame.
        saveSlots[currentSaveSlot] = new SaveData(currentSaveSlot);
        GameManager.Instance.SetGameMode(GameManager.GameMode.STORY);
    }

    public void ResetAllData()
    {
        // Rebuilds slots 0, 1 and 2 and clears the Steam-side data; like ResetSaveFile it does not
        // write the file.
        saveSlots[0] = new SaveData(0);
        saveSlots[1] = new SaveData(1);
        saveSlots[2] = new SaveData(2);
        SteamHandler.Instance.ResetSteamData();
        GameManager.Instance.SetGameMode(GameManager.GameMode.STORY);
    }

    #endregion

    #region Get Methods

    public SaveData GetCurrentSaveFile()
    {
        return saveSlots[currentSaveSlot];
    }

    public int GetCurrentSaveSlot()
    {
        return currentSaveSlot;
    }

    /// <summary>
    /// Counts true entries of acquiredSkins from index 1 on, so entry 0 is never counted; for
    /// example [true, true, false, true] gives 2.
    /// </summary>
    public int GetSocksCollected()
    {
        int count = 0;

        for (int i = 1; i < saveSlots[currentSaveSlot].acquiredSkins.Count; i++)
        {
            if (saveSlots[currentSaveSlot].acquiredSkins[i])
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Sums coinsCollected over the story chapters of the given slot, which need not be the
    /// selected one; dark-world coins are not included.
    /// </summary>
    public int GetCoinsCollected(int saveSlot)
    {
        int count = 0;
        for (int i = 0; i < saveSlots[saveSlot].chapterDatas.Count; i++)
        {
            count += saveSlots[saveSlot].chapterDatas[i].coinsCollected;
        }
        return count;
    }

    #endregion

    #region Save Data

    /// <summary>
    /// Records the result of a chapter run in the selected slot and saves. Coins and percentage
    /// only rise and best time only falls, with a stored best time of 0 read as no time yet.
    /// Challenge flags can be set here but never cleared, while totalDeaths is overwritten with the
    /// passed value.
    /// </summary>
    public void SetSaveData(int chapterIndex, float time, int coins, int deaths, int totalDeaths, Vector3 savePosition)
    {
        // Floored against the coin count held by GameManager; for example 7 of 9 coins gives 77.7,
        // stored as 77.
        float coinPercentage = Mathf.Floor((float)coins / (float)GameManager.Instance.coins.Count * 100f);

        List<ChapterData> curChapterDatas;
        // Any mode other than story, not only dark world, writes to darkChapterDatas.
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            curChapterDatas = saveSlots[currentSaveSlot].chapterDatas;
        }
        else
        {
            curChapterDatas = saveSlots[currentSaveSlot].darkChapterDatas;
        }
        // Save new bests 
        if (coins > curChapterDatas[chapterIndex].coinsCollected)
        {
            curChapterDatas[chapterIndex].coinsCollected = coins;
        }

        // bestDeaths is stored only together with a new best time, so it holds the death count of
        // the fastest run, not the lowest death count.
        if (time < curChapterDatas[chapterIndex].bestTime || curChapterDatas[chapterIndex].bestTime == 0f)
        {
            curChapterDatas[chapterIndex].bestTime = time;
            curChapterDatas[chapterIndex].bestDeaths = deaths;
        }

        if (coinPercentage > curChapterDatas[chapterIndex].coinsCollectedPercentage)
        {
            curChapterDatas[chapterIndex].coinsCollectedPercentage = coinPercentage;
        }

        // unlock all coins achievement
        if (ChallengeHandler.Instance.CheckCoinsChallenge(coins))
        {
            curChapterDatas[chapterIndex].allCoinsCollected = true;
        }

        // time challenge
        if (ChallengeHandler.Instance.CheckTimeChallenge(chapterIndex, time))
        {
            curChapterDatas[chapterIndex].finishedUnderChallengeTime = true;
        }
        // 0-deaths challenge
        if (ChallengeHandler.Instance.CheckDeathChallenge(deaths))
        {
            curChapterDatas[chapterIndex].finishedWithoutDying = true;
        }

        // save total deaths
        curChapterDatas[chapterIndex].totalDeaths = totalDeaths;

        // unlock next chapter
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY) && chapterIndex + 1 < curChapterDatas.Count && chapterIndex + 1 < GameManager.Instance.playableChaptersCount)
        {
            // Only story mode unlocks the next chapter, and only when that index exists in the
            // list and is below playableChaptersCount; for example with 5 playable chapters,
            // finishing index 3 unlocks index 4, and finishing index 4 unlocks nothing.
            curChapterDatas[chapterIndex + 1].chapterUnlocked = true;
        }

        // set save position
        curChapterDatas[chapterIndex].savePosition = (SerializableVector3)savePosition;

        // Each call writes the file, so every finished chapter is saved at once.
        SaveGame();
    }

    /// <summary>
    /// Adds the session time to the chapter and to the slot. The chapter's totalDeaths keeps the
    /// larger of the stored and passed counts, while the slot total adds chapterDeaths. In a mode
    /// that is neither story nor dark world, only the slot totals change.
    /// </summary>
    public void SetTotalSaveData(int chapterIndex, float totalTime, int chapterDeaths, int totalChapterDeaths)
    {
        // save to chapter
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            saveSlots[currentSaveSlot].chapterDatas[chapterIndex].totalTime += totalTime;
            if (totalChapterDeaths > saveSlots[currentSaveSlot].chapterDatas[chapterIndex].totalDeaths)
            {
                saveSlots[currentSaveSlot].chapterDatas[chapterIndex].totalDeaths = totalChapterDeaths;
            }
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            saveSlots[currentSaveSlot].darkChapterDatas[chapterIndex].totalTime += totalTime;
            if (totalChapterDeaths > saveSlots[currentSaveSlot].darkChapterDatas[chapterIndex].totalDeaths)
            {
                saveSlots[currentSaveSlot].darkChapterDatas[chapterIndex].totalDeaths = totalChapterDeaths;
            }

        }

        // save data to save file
        saveSlots[currentSaveSlot].totalTime += totalTime;
        saveSlots[currentSaveSlot].totalDeaths += chapterDeaths;

        SaveGame();
    }

    /// <summary>
    /// The chapter data stores the level entry itself through AddLevelData; in a mode other than
    /// story or dark world nothing changes, but the file is still saved.
    /// </summary>
    public void SetLevelData(int chapterIndex, int levelIndex, float time)
    {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            saveSlots[currentSaveSlot].chapterDatas[chapterIndex].AddLevelData(levelIndex, time);
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            saveSlots[currentSaveSlot].darkChapterDatas[chapterIndex].AddLevelData(levelIndex, time);
        }
        SaveGame();
    }

    /// <summary>
    /// Writes the save file on every single death.
    /// </summary>
    public void AddLevelDeath(int chapterIndex, int levelIndex)
    {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {

            saveSlots[currentSaveSlot].chapterDatas[chapterIndex].AddLevelDeath(levelIndex);
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            saveSlots[currentSaveSlot].darkChapterDatas[chapterIndex].AddLevelDeath(levelIndex);
        }
        SaveGame();
    }

    /// <summary>
    /// Builds a completion score rather than a ratio. Each of the first 7 story chapters gives 8
    /// for any best time plus 1 per challenge flag, up to 11. Each of the first 3 dark chapters
    /// gives 3 plus 1 per flag, up to 5, with no coin flag. For example, 3 story chapters cleared
    /// with all flags score 33.
    /// </summary>
    public int GetCompletedPercentage()
    {
        int completedChallenges = 0;

        for (int i = 0; i < Mathf.Min(saveSlots[currentSaveSlot].chapterDatas.Count, 7); i++)
        {
            if (saveSlots[currentSaveSlot].chapterDatas[i].bestTime > 0) { completedChallenges += 8; }
            if (saveSlots[currentSaveSlot].chapterDatas[i].allCoinsCollected) { completedChallenges++; }
            if (saveSlots[currentSaveSlot].chapterDatas[i].finishedUnderChallengeTime) { completedChallenges++; }
            if (saveSlots[currentSaveSlot].chapterDatas[i].finishedWithoutDying) { completedChallenges++; }
        }

        for (int i = 0; i < Mathf.Min(saveSlots[currentSaveSlot].darkChapterDatas.Count, 3); i++)
        {
            if (saveSlots[currentSaveSlot].darkChapterDatas[i].bestTime > 0) { completedChallenges += 3; }
            if (saveSlots[currentSaveSlot].darkChapterDatas[i].finishedUnderChallengeTime) { completedChallenges += 1; }
            if (saveSlots[currentSaveSlot].darkChapterDatas[i].finishedWithoutDying) { completedChallenges++; }
        }

        // Skins add a truncated share of 8; for example 4 counted socks out of 5 entries gives
        // 6.4, added as 6.
        float skinsPercentage = (float)GetSocksCollected() / (float)saveSlots[currentSaveSlot].acquiredSkins.Count * 8f;
        completedChallenges += (int)skinsPercentage;
        return completedChallenges;
    }
    /// <summary>
    /// Stores the name, pushes it into the localization parameter and then saves.
    /// </summary>
    public void SetPlayerUsername(string username)
    {
        saveSlots[currentSaveSlot].playerName = username;
        UpdatePlayerUsernameToLocalization();
        SaveGame();
    }

    #endregion

    #region Player Information
    /// <summary>
    /// Localized texts using PLAYERNAME show the selected slot's name only after this runs.
    /// </summary>
    private void UpdatePlayerUsernameToLocalization()
    {
        localizationParamsManager.SetParameterValue("PLAYERNAME", saveSlots[currentSaveSlot].playerName, false);
    }

    public string GetSteamPlayerUsername(int steamID)
    {
        return saveSlots[currentSaveSlot].playerName;

    }
    /// <summary>
    /// Refreshes the localization parameter on every read, so reading the name after switching
    /// slots keeps the texts in step.
    /// </summary>
    public string GetPlayerUsername()
    {
        UpdatePlayerUsernameToLocalization();

        return saveSlots[currentSaveSlot].playerName;
    }
    #endregion

    #region Chapter Tools

    /// <summary>
    /// Returns a 1-based chapter number. It scans from the last story chapter down and returns the
    /// position of the first unlocked one, or 1 when none is unlocked or the list is empty. For
    /// example, flags [true, true, false] return 2.
    /// </summary>
    public int GetLastUnlockedChapter(int saveSlot)
    {
        for (int i = saveSlots[saveSlot].chapterDatas.Count; i > 0; i--)
        {
            if (saveSlots[saveSlot].chapterDatas[i - 1].chapterUnlocked)
            {
                return i;
            }
        }
        return 1;
    }
    #endregion

    #region Player Skills

    /// <summary>
    /// Sets the save-file flag for a skill without writing the file; GLIDE has no case, so nothing
    /// changes for it.
    /// </summary>
    public void SetSkill(PlayerSkills.Skill newSkill)
    {
        switch (newSkill)
        {
            case PlayerSkills.Skill.DASH:
                saveSlots[currentSaveSlot].dashSkill = true;
                break;
            case PlayerSkills.Skill.WALLJUMP:
                saveSlots[currentSaveSlot].wallJumpSkill = true;
                break;
            case PlayerSkills.Skill.DOUBLEJUMP:
                saveSlots[currentSaveSlot].doubleJumpSkill = true;
                break;
            case PlayerSkills.Skill.STOMP:
                saveSlots[currentSaveSlot].stompSkill = true;
                break;
        }
    }
    #endregion

}
