/*
 * Tracks the player's run statistics: coins, deaths, socks and several timers. It turns them into
 * display strings and passes finished results to the save system. Per-frame Update advances the
 * chapter, session, level and total-played timers. Coins picked up wait in a reserved count until
 * SaveStats commits or ResetReservedStats drops them. At chapter end, SetNewChapterStats records
 * best time, coins and deaths, persists them and submits the score, then runs SaveStatsOnQuit,
 * which writes session totals, resets every chapter counter and triggers a cloud save. Stored
 * times, deaths and best values are read per chapter from PlayerDataHandler's current save file,
 * using the story or dark-world data depending on the game mode.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PlayerStatsHandler : MonoBehaviour {

    /// <summary>
    /// Set by the first instance to wake; later instances destroy their own GameObject in Awake.
    /// </summary>
    public static PlayerStatsHandler Instance;

    /// <summary>
    /// Records kept for this run only, one per chapter; LevelStat.levelIndex holds the chapter
    /// index, not a level index.
    /// </summary>
    List<LevelStat> chapterStats;

    public TextMeshProUGUI LevelTimerText;
    public TextMeshProUGUI BestTimeText;
    private int coinsCollected;
    /// <summary>
    /// Deaths since the last ResetDeathCount, which runs on chapter reset and when saved chapter
    /// stats are loaded.
    /// </summary>
    private int currentDeathCount;
    /// <summary>
    /// Deaths in the current chapter attempt; restored from the chapter's savedDeaths when a saved
    /// chapter is resumed.
    /// </summary>
    private int currentChapterDeathCount;
    /// <summary>
    /// Deaths this session only; AddKillCount adds it to the saved slot totals, and it is passed as
    /// the session's death delta when totals are written.
    /// </summary>
    private int currentSessionChapterDeathCount;
    /// <summary>
    /// Running lifetime death count for the chapter, seeded from the saved totalDeaths in
    /// ResetChapterStats and then increased on each death.
    /// </summary>
    private int totalChapterDeathCount;

    private float currentChapterCoinsCollectedPercentage;

    private Vector3 currentSavePosition;

    private float playedTime;
    /// <summary>
    /// Per-level timer; it advances only while levelTimerOn is set and the game is in GAME state.
    /// </summary>
    private float levelTimer;
    private bool levelTimerOn;

    /// <summary>
    /// Chapter run time in seconds; it can be seeded from a save via GetSavedChapterStats or
    /// SetCurrentChapterTime.
    /// </summary>
    private float chapterTimer;
    private bool chapterTimerOn;

    /// <summary>
    /// Real time spent in the chapter this session; it is written to the save as the session's
    /// added time.
    /// </summary>
    private float currentSessionTimer;

    private string skillsUsed;

    private bool playerHasStopped;

    private int reservedCoins; //Coins collected but not saved 

    private int socksCollected;

    private int[] levelKillCount;

    /// <summary>
    /// Coin count stored with the chapter save and restored only in story mode; it is zeroed on
    /// chapter reset.
    /// </summary>
    private int savedShownCoinsCount;

    void Awake() {
        // Keeps a single live instance so the static Instance accessor always points at the same
        // counters.
        if (Instance == null) {
            Instance = this;
        } else {
            Destroy(gameObject);
        }

        chapterStats = new List<LevelStat>();

    }

    // Update is called once per frame
    void Update() {

        // The chapter timer uses scaled time, so it stands still while Time.timeScale is 0; the
        // session timer uses unscaled time and keeps running.
        if (chapterTimerOn) {
            currentSessionTimer += Time.unscaledDeltaTime;
            chapterTimer += Time.deltaTime;
            LevelTimerText.text = FormatTimer(chapterTimer);
        }

        // Total played time and the level timer only advance in GAME state, so menus and
        // cinematics are not counted.
        if (GameManager.Instance.gameState == GameManager.GameState.GAME) { //Tracking total played time
            playedTime += Time.unscaledDeltaTime;

            if (levelTimerOn) {
                levelTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Shows the stored best chapter time for the current chapter from the story or dark-world
    /// data; in other modes the text is left unchanged.
    /// </summary>
    public void UpdateLevelStatsToUI() {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY)) {
            BestTimeText.text = GetChapterBestTimeText(GameManager.Instance.GetCurrentChapterIndex());
        } else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD)){
            BestTimeText.text = GetDarkChapterBestTimeText(GameManager.Instance.GetCurrentChapterIndex());
        }
    }

    public void SetChapterTimerUI(float time) {
        LevelTimerText.text = FormatTimer(time);
    }

    /// <summary>
    /// Only the reserved count grows; the coin is not part of coinsCollected until SaveStats is
    /// called.
    /// </summary>
    public void AddCoin() {
        reservedCoins += 1;
    }

    /// <summary>
    /// Shows committed plus reserved coins, so uncommitted pickups are visible before they are
    /// saved.
    /// </summary>
    public void UpdateCoinUI() {
        UIHandler.Instance.SetCoinUI(coinsCollected + reservedCoins);
    }

    /// <summary>
    /// Marks the skin at sockIndex as acquired in the current save, checks the achievement count,
    /// then writes the save immediately.
    /// </summary>
    public void AddSock(int sockIndex) {
        socksCollected = socksCollected +1;
        PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[sockIndex] = true;

        CheckSockAchievements();
        PlayerDataHandler.Instance.SaveGame();
    }

    public void CheckSockAchievements() {

        int sockCount = 0;

        // Counting starts at index 1, so the entry at index 0 never counts toward the total.
        for (int sockI = 1; sockI < PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins.Count; sockI++) {
            if(PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[sockI] == true) {
                sockCount += 1;
            }
        }

        // For example, 20 acquired entries from index 1 upward trigger the achievement; 19 do not,
        // and calling again after reaching 20 triggers it again.
        if (sockCount >= 20) {
            GamePlatformHandler.Instance.TriggerAchievement("ACH_SOCK_COLLECTOR");
        }
    }

    /// <summary>
    /// Commits reserved coins, for example 5 collected plus 3 reserved gives 8 collected and 0
    /// reserved.
    /// </summary>
    public void SaveStats() {
        coinsCollected += reservedCoins;
        reservedCoins = 0;
    }

    /// <summary>
    /// Drops uncommitted coins and shows only the committed count again.
    /// </summary>
    public void ResetReservedStats() {
        reservedCoins = 0;
        UIHandler.Instance.SetCoinUI(coinsCollected);
    }

    /// <summary>
    /// A stored best of 0 means no time yet, so the first finish always records; after that only a
    /// strictly faster time replaces it, e.g. 41.2 over 43.0, and shows the best-time UI.
    /// </summary>
    public void SetNewLevelTime(int lvlIndex, float time) {
        float bestLevelTime = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].GetLevelData(lvlIndex);

        if (time < bestLevelTime || bestLevelTime == 0) {
            PlayerDataHandler.Instance.SetLevelData(GameManager.Instance.GetCurrentChapterIndex(), lvlIndex, time);
            UIHandler.Instance.ShowBestTime();
        }
    }

    public string GetLevelBestTime(int chapterIndex, int lvlIndex) {
        return FormatTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].GetLevelData(lvlIndex));
    }

    public int GetLevelDeathCount(int lvlIndex) {
        return 0;
    }

    public float GetChapterBestTime(int chapterIndex) {
        return PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestTime;
    }

    public float GetDarkChapterBestTime(int chapterIndex) {
        return PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].bestTime;
    }

    /// <summary>
    /// A best time of 0 or less means the chapter was never finished, so "-" is shown instead of a
    /// formatted zero.
    /// </summary>
    public string GetChapterBestTimeText(int chapterIndex) {

        if(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestTime > 0) {
            return FormatTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestTime);
        } else {
            return "-";
        }

    }

    public string GetDarkChapterBestTimeText(int chapterIndex) {

        if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].bestTime > 0) {
            return FormatTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].bestTime);
        } else {
            return "-";
        }

    }

    /// <summary>
    /// Best deaths are only meaningful once a best time exists, so the best time, not the death
    /// count, decides whether "-" is shown.
    /// </summary>
    public string GetChapterBestDeaths(int chapterIndex) {
        if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestTime > 0) {
            return PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestDeaths.ToString();
        } else {
            return "-";
        }

    }

    public string GetDarkChapterBestDeaths(int chapterIndex) {
        if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].bestTime > 0) {
            return PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].bestDeaths.ToString();
        } else {
            return "-";
        }

    }

    /// <summary>
    /// Rounds to milliseconds, e.g. 83.45678 becomes 83.457, so the stored best and the submitted
    /// score match the displayed precision.
    /// </summary>
    public float GetCurrentChapterTime() {
        return ((float)System.Math.Round(chapterTimer, 3));
    }

    public float GetCurrentChapterBestTime() {
        return GetChapterBestTime(GameManager.Instance.GetCurrentChapterIndex());
    }

    public float GetCurrentDarkChapterBestTime() {
        return GetDarkChapterBestTime(GameManager.Instance.GetCurrentChapterIndex());
    }

    public void SetCurrentChapterTime(float time) {
        chapterTimer = time;
    }

    public int GetCoinsCollected() {
        return coinsCollected;
    }

    /// <summary>
    /// Uses committed coins only, over the number of coins GameManager holds, e.g. "3 / 10".
    /// </summary>
    public string GetCurrentChapterCoinsCountText() {
        return coinsCollected + " / " + GameManager.Instance.coins.Count;
    }

    public int GetSavedCurrentChapterCoins() {
        return savedShownCoinsCount;
    }

    public void SetCoins(int coinsCount) {
        coinsCollected = coinsCount;
    }

    public float GetCurrentChapterCoinsPercentage() {
        return currentChapterCoinsCollectedPercentage;
    }

    public int GetCurrentChapterDeathCount() {
        return currentChapterDeathCount;
    }

    /// <summary>
    /// Total deaths are shown only once some total play time has been stored for the chapter.
    /// </summary>
    public string GetChapterTotalDeaths(int chapterIndex) {

        if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].totalTime > 0) {
            return PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].totalDeaths.ToString();
        } else {
            return "-";
        }

    }

    public string GetDarkChapterTotalDeaths(int chapterIndex) {

        if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].totalTime > 0) {
            return PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].totalDeaths.ToString();
        } else {
            return "-";
        }

    }

    public int GetCurrentChapterTotalDeathCount() {
        return totalChapterDeathCount;
    }

    public string GetChapterTotalTime(int chapterIndex) {
        if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].totalTime > 0) {
            return FormatTotalTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].totalTime);
        } else {
            return "-";
        }

    }

    public string GetDarkChapterTotalTime(int chapterIndex) {
        if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].totalTime > 0) {
            return FormatTotalTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].totalTime);
        } else {
            return "-";
        }

    }

    /// <summary>
    /// saveFile indexes PlayerDataHandler.saveSlots directly, independent of the currently loaded
    /// save.
    /// </summary>
    public string GetTotalTime(int saveFile) {

        if (PlayerDataHandler.Instance.saveSlots[saveFile].totalTime > 0) {
            return FormatTotalTimer(PlayerDataHandler.Instance.saveSlots[saveFile].totalTime);
        } else {
            return "-";
        }
    }

    public string GetTotalDeaths(int saveFile) {

        if (PlayerDataHandler.Instance.saveSlots[saveFile].totalTime > 0) {
            return PlayerDataHandler.Instance.saveSlots[saveFile].totalDeaths.ToString();
        } else {
            return "-";
        }
    }

    public string GetChapterCoinsPercentage(int chapterIndex) {
        return PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].coinsCollectedPercentage + " %";
    }

    public int GetChapterSocksCollected(int chapterIndex) {
        return PlayerDataHandler.Instance.GetSocksCollected();
    }

    public void SetNewSavePosition(Vector3 position) {
        currentSavePosition = position;
    }

    public void PlayerStopped() {
        playerHasStopped = true;
    }

    public bool GetPlayerStopped() {
        return playerHasStopped;
    }

    /// <summary>
    /// Each death raises all four death counters together before the achievement check.
    /// </summary>
    public void AddKillCount() {
        currentDeathCount++;
        currentChapterDeathCount++;
        totalChapterDeathCount++;

        currentSessionChapterDeathCount++;

        // Lifetime deaths are the saved totals of slots 0 to 2 plus this session's deaths, e.g.
        // 150 + 30 + 10 + 12 = 202, which passes the 200 threshold; this needs at least three save
        // slots.
        int deathsCount = PlayerDataHandler.Instance.saveSlots[0].totalDeaths + PlayerDataHandler.Instance.saveSlots[1].totalDeaths + PlayerDataHandler.Instance.saveSlots[2].totalDeaths + currentSessionChapterDeathCount;

        if (deathsCount >= 200) {
            GamePlatformHandler.Instance.TriggerAchievement("ACH_FUN_DYING");
        }

        if (deathsCount >= 1000) {
            GamePlatformHandler.Instance.TriggerAchievement("ACH_FUN_DYING_1000");
        }

        if (deathsCount >= 10000) {
            GamePlatformHandler.Instance.TriggerAchievement("ACH_FUN_DYING_10000");
        }

        // Also records the death against the current chapter and room level in the save data.
        PlayerDataHandler.Instance.AddLevelDeath(GameManager.Instance.GetCurrentChapterIndex(), GameManager.Instance.GetCurrentRoomLevelIndex());
    }

    /// <summary>
    /// Clears every per-chapter counter and timer for a fresh start; coinsCollected and
    /// reservedCoins are both zeroed, and the coin UI is set to 0.
    /// </summary>
    public void ResetChapterStats() {
        ResetDeathCount();
        ResetLevelTimer();

        //Reset the current chapter counters
        currentSessionTimer = 0;
        currentChapterDeathCount = 0;
        currentSessionChapterDeathCount = 0;

        currentChapterCoinsCollectedPercentage = 0f;
        savedShownCoinsCount = 0;

        // The lifetime chapter total is reloaded from the save instead of zeroed, so later deaths
        // keep adding to it; in other modes it keeps its previous value.
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY)) {
            totalChapterDeathCount = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].totalDeaths;
        } else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD)) {
            totalChapterDeathCount = PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetCurrentChapterIndex()].totalDeaths;
        }

        chapterTimer = 0;
        chapterTimerOn = false;

        skillsUsed = "";

        playerHasStopped = false;

        coinsCollected = 0;
        reservedCoins = 0;

        socksCollected = 0;

        UIHandler.Instance.UpdateCoinCount(0);
    }


    /// <summary>
    /// Restores a saved chapter attempt: deaths, time and, in story mode, coins and the shown-coin
    /// count; the chapter timer stays paused until StartChapterTimer.
    /// </summary>
    public void GetSavedChapterStats(int chapterIndex) {
        ResetDeathCount();
        ResetLevelTimer();

        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY)) {
            currentChapterDeathCount = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].savedDeaths;

            coinsCollected = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].savedCoins;
            chapterTimer = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].savedTime;
            SetChapterTimerUI(chapterTimer);

            savedShownCoinsCount = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].savedShownCoinsCount;
        } else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD)) {
            currentChapterDeathCount = PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].savedDeaths;
            chapterTimer = PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].savedTime;
            SetChapterTimerUI(chapterTimer);
        }

        chapterTimerOn = false;

        skillsUsed = "";

        reservedCoins = 0;

        socksCollected = 0;

        UIHandler.Instance.UpdateCoinCount(0);
    }

    public void ResetDeathCount() {
        currentDeathCount = 0;
    }

    public void SkillsUsed() {
        skillsUsed = "Skills Used";
    }

    public int GetCurrentDeathCount() {
        return currentDeathCount;
    }


    private void OnApplicationQuit() {
        SaveStatsOnQuit();
    }

    /// <summary>
    /// Writes this session's time and deaths and the chapter's running total to the save, resets
    /// all chapter counters, then triggers a cloud save.
    /// </summary>
    public void SaveStatsOnQuit() {

        GetCurrentChapterTime();

        bool statSaved = false;

        for (int i = 0; i < chapterStats.Count; i++) {

            if (chapterStats[i].levelIndex == GameManager.Instance.GetCurrentChapterIndex()) {
                statSaved = true;
            }
        }

        // Both branches write the same totals; the else branch also adds a record so the chapter
        // appears in chapterStats for the rest of the run.
        if (statSaved) {
            PlayerDataHandler.Instance.SetTotalSaveData(GameManager.Instance.GetCurrentChapterIndex(), currentSessionTimer, currentSessionChapterDeathCount, totalChapterDeathCount);
        } else {
            LevelStat levelStat = new LevelStat();

            levelStat.levelIndex = GameManager.Instance.GetCurrentChapterIndex();
            levelStat.bestTime = 0;
            levelStat.totalDeaths = totalChapterDeathCount;
            levelStat.coinsCollected = 0;

            chapterStats.Add(levelStat);

            PlayerDataHandler.Instance.SetTotalSaveData(GameManager.Instance.GetCurrentChapterIndex(), currentSessionTimer, currentSessionChapterDeathCount, totalChapterDeathCount);
        }

        // The reset runs after the totals are written, because SetTotalSaveData reads the session
        // counters that ResetChapterStats clears.
        ResetChapterStats();
        PlayerDataHandler.Instance.SaveGameToCloud();
    }

    /// <summary>
    /// Records a finished chapter: the score is submitted on both paths, the in-memory record is
    /// updated or created, and the save data is written with the rounded time and the current save
    /// position.
    /// </summary>
    public void SetNewChapterStats(int chapterIndex) {
        bool statSaved = false;

        float chapterTime = GetCurrentChapterTime();


        for (int i = 0; i < chapterStats.Count; i++) {

            if (chapterStats[i].levelIndex == chapterIndex) {

                statSaved = true;
                DatabaseHandler.Instance.AddScores(chapterTime);
                // Same rule as level times: 0 means no record, otherwise only a faster time
                // replaces the best.
                if (chapterTime < chapterStats[i].bestTime || chapterStats[i].bestTime == 0) {
                    chapterStats[i].bestTime = chapterTime;
                }

                if (coinsCollected > chapterStats[i].coinsCollected) {
                    chapterStats[i].coinsCollected = coinsCollected;
                }

                // Only the deaths from this session are added, because the record's total already
                // contains earlier sessions.
                chapterStats[i].totalDeaths += currentSessionChapterDeathCount;
                PlayerDataHandler.Instance.SetSaveData(chapterIndex, chapterTime, coinsCollected, currentChapterDeathCount, totalChapterDeathCount, currentSavePosition);
                break;


            }
        }

        if (!statSaved) {
            LevelStat levelStat = new LevelStat();

            levelStat.levelIndex = chapterIndex;
            levelStat.bestTime = chapterTime;
            levelStat.totalDeaths = totalChapterDeathCount;
            levelStat.coinsCollected = coinsCollected;

            DatabaseHandler.Instance.AddScores(chapterTime);

            chapterStats.Add(levelStat);
            PlayerDataHandler.Instance.SetSaveData(chapterIndex, chapterTime, coinsCollected, currentChapterDeathCount, levelStat.totalDeaths, currentSavePosition);
        }

        // This also resets every chapter counter, so callers must read any stat they still need
        // before calling this method.
        SaveStatsOnQuit();
    }

    public string GetPlayedTime() {
        return FormatTotalTimer(playedTime);
    }

    public string GetLevelTime() {
        return FormatTimer(levelTimer);
    }

    /// <summary>
    /// Formats seconds as mm:ss.fff, e.g. 75.5 becomes "01:15.500", or as hh:mm:ss.fff from one
    /// hour on, e.g. 3725 becomes "01:02:05.000".
    /// </summary>
    public string FormatTimer(float time, bool useMilliseconds = false) {

        System.TimeSpan span;

        if (useMilliseconds) {
            span = System.TimeSpan.FromMilliseconds(time);
        } else {
            span = System.TimeSpan.FromSeconds(time);

            if (time >= 3600f) {
                return span.ToString(@"hh\:mm\:ss\.fff");
            }
        }

        // The millisecond path uses the same one-hour threshold expressed in milliseconds; in the
        // seconds path this check is always false, since larger values have already returned.
        if (time >= 3600000) {
            return span.ToString(@"hh\:mm\:ss\.fff");
        } else {
            return span.ToString(@"mm\:ss\.fff");
        }
    }

    /// <summary>
    /// Shows whole seconds without milliseconds; hours come from TotalHours, so they keep counting
    /// past a day, e.g. 90000 seconds becomes "25:00:00".
    /// </summary>
    public string FormatTotalTimer(float time, bool useMilliseconds = false) {

        System.TimeSpan span;

        if (useMilliseconds) {
            span = System.TimeSpan.FromMilliseconds(time);
        } else {
            span = System.TimeSpan.FromSeconds(time);
        }

        if (time >= 3600f) {
            return ((int)span.TotalHours).ToString("00") + span.ToString(@"\:mm\:ss");
        } else {
            return span.ToString(@"mm\:ss");
        }

    }

    /// <summary>
    /// Resets the level timer before starting it, so each level is timed from 0.
    /// </summary>
    public void StartLevelTimer() {
        ResetLevelTimer();
        UIHandler.Instance.AnimateTimer();
        levelTimerOn = true;
    }

    public void StopLevelTimer() {
        levelTimerOn = false;
        UIHandler.Instance.AnimateTimer();
    }

    public void StartChapterTimer() {
        chapterTimerOn = true;

    }

    public void PauseChapterTimer() {
        chapterTimerOn = false;
    }

    public void ResetLevelTimer() {
        levelTimer = 0;
    }

    public float GetLevelTimer() {
        return levelTimer;
    }

    public void SetLevelTimer(float time) {
        levelTimer = time;
    }
}
