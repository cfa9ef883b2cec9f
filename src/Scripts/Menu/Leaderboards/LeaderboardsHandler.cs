/*
 * Fills a ten-row leaderboard screen plus the player's own rank, time and deaths.
 * GetLeaderboard(type, mode) blanks the rows and records the type (0 global, 1 friends) and the
 * mode (0 story, otherwise dark world). On Steam it then starts an async fetch that ends in
 * SetLeaderboard; on EPIC it passes the request and this handler to GamePlatformHandler. The
 * player's time and deaths come from local data at once, while the rows and rank arrive later.
 * Every fetch uses leaderboardName, so SetLeaderboardsName must be called first.
 */
using Steamworks;
using Steamworks.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

public class LeaderboardsHandler : MonoBehaviour
{
    public TextMeshProUGUI[] nameTexts;
    public TextMeshProUGUI[] timeTexts;
    public TextMeshProUGUI playerRankText;
    public TextMeshProUGUI playerTimeText;
    public TextMeshProUGUI playerDeathsText;

    private string leaderboardName;

    private int leaderBoardIndex;

    private int selectedType = 0; //0 = Global Leaderboards | 1 = Friends Leaderboards
    private int selectedMode = 0; //0 = Story Mode | 1= DarkWorld

    private Menu menu;

    private void Start()
    {
        menu = GetComponent<Menu>();
    }

    /// <summary>
    /// The UIAction2 button fires the attached Menu's cancel event; menu is set only in Start.
    /// </summary>
    private void Update()
    {
        if (InputController.Instance.GetPlayerInput().GetButtonDown("UIAction2"))
        {
            menu.OnCancelPress.Invoke();
        }
    }

    public void GetLeaderboard(int chapterIndex)
    {
        DatabaseHandler.Instance.GetChapterScores(chapterIndex);
    }

    public void GetLeaderboard(int type, int mode)
    {
        SetEmptyLeaderboard();

        selectedType = type;

        selectedMode = mode;

        if (GamePlatformHandler.Instance.gamePlatform == GamePlatformHandler.GamePlatform.Steam)
        {
            if (SteamHandler.Instance.SteamClientInitialized())
            {
                if (type == 0)
                {
                    // The fetch is started but not awaited, so this method goes on to fill the
                    // player fields before any rows appear.
                    GetSteamScoresAsync();
                }
                else if (type == 1)
                {
                    GetSteamScoresFromFriends();
                }
            }
        }
        else if (GamePlatformHandler.Instance.gamePlatform == GamePlatformHandler.GamePlatform.EPIC)
        {
            GamePlatformHandler.Instance.GetLeaderboardScores(leaderboardName, this);
        }

        // Mode 0 reads story bests through PlayerStatsHandler. Any other mode reads the save's
        // dark chapter entry at the selected chapter index.
        if (selectedMode == 0)
        {
            playerTimeText.text = PlayerStatsHandler.Instance.GetChapterBestTimeText(GameManager.Instance.GetSelectedChapter());
            playerDeathsText.text = PlayerStatsHandler.Instance.GetChapterBestDeaths(GameManager.Instance.GetSelectedChapter());

        }
        else
        {
            playerTimeText.text = PlayerStatsHandler.Instance.FormatTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetSelectedChapter()].bestTime, false);
            playerDeathsText.text = PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetSelectedChapter()].bestDeaths.ToString();
        }
    }

    //SteamAchievements SteamLeaderboardControl ***************************************************

    public void ToggleSteamLeaderboardType()
    {
        // Flips the type between 0 and 1 and fetches again with the current mode. The Set methods
        // below only store the value and do not fetch.
        if (selectedType == 0)
        {
            selectedType = 1;
            GetLeaderboard(selectedType, selectedMode);
        }
        else
        {
            selectedType = 0;
            GetLeaderboard(selectedType, selectedMode);
        }
    }

    public void SetSteamLeaderboardType(int type)
    {
        selectedType = type;
    }

    public void ToggleSteamLeaderboardMode()
    {
        if (selectedMode == 0)
        {
            selectedMode = 1;
            GetLeaderboard(selectedType, selectedMode);
        }
        else
        {
            selectedMode = 0;
            GetLeaderboard(selectedType, selectedMode);
        }
    }

    public void SetSteamLeaderboardMode(int mode)
    {
        selectedMode = mode;
    }

    public void SetLeaderboardsName(string leaderBoardsName)
    {
        leaderboardName = leaderBoardsName;

        Debug.Log(leaderboardName);
    }

    public async Task GetSteamScoresAsync()
    {
        // If no board with this name is found, the rows stay blank from SetEmptyLeaderboard and
        // the rank text stays as it was.
        var leaderboard = await SteamUserStats.FindLeaderboardAsync(leaderboardName);

        if (leaderboard.HasValue)
        {
            //GlobalLeaderboard
            var globalScores = await leaderboard.Value.GetScoresAsync(10);

            //Player Rank
            var playerScores = await leaderboard.Value.GetScoresAroundUserAsync(0, 0);
            // Results are dropped if the type changed while the requests were pending, so a late
            // global reply cannot overwrite the friends view.
            if (selectedType != 0)
            {
                return;
            }
            // The range 0 to 0 around the user asks only for the player's own entry. The loop
            // writes the rank of each returned entry, so the last one wins, and a null result
            // shows "-".
            if (playerScores != null)
            {
                foreach (var entry in playerScores)
                {
                    playerRankText.text = entry.GlobalRank.ToString();
                }
            }
            else
            {
                playerRankText.text = "-";
            }

            //Convert to Score Object
            List<DatabaseHandler.Score> scores = new List<DatabaseHandler.Score>();
            // Each Steam score goes through FormatTimer with true and is paired with the Steam
            // user's name. At most ten entries were requested above.
            foreach (var steamEntry in globalScores)
            {
                DatabaseHandler.Score score = new DatabaseHandler.Score();
                score.name = steamEntry.User.Name;
                score.score = PlayerStatsHandler.Instance.FormatTimer(steamEntry.Score, true);
                scores.Add(score);
            }

            //SetLeaderboard
            SetLeaderboard(scores);
        }
    }

    public async Task GetSteamScoresFromFriends()
    {

        var leaderboard = await SteamUserStats.FindLeaderboardAsync(leaderboardName);

        if (leaderboard.HasValue)
        {

            //FriendsLeaderboard
            var friendScores = await leaderboard.Value.GetScoresFromFriendsAsync();

            //PlayerRank
            var playerScores = await leaderboard.Value.GetScoresAroundUserAsync(0, 0);
            // Same check for stale results as in the global fetch, keeping only replies for the
            // friends type.
            if (selectedType != 1)
            {
                return;
            }
            if (playerScores != null)
            {
                foreach (var entry in playerScores)
                {
                    playerRankText.text = entry.GlobalRank.ToString();
                }
            }
            else
            {
                playerRankText.text = "-";
            }

            //Convert to Score Object
            List<DatabaseHandler.Score> scores = new List<DatabaseHandler.Score>();
            foreach (var steamEntry in friendScores)
            {
                DatabaseHandler.Score score = new DatabaseHandler.Score();
                score.name = steamEntry.User.Name;
                score.score = PlayerStatsHandler.Instance.FormatTimer(steamEntry.Score, true);
                scores.Add(score);
            }

            SetLeaderboard(scores);

        }
    }


    //End SteamAchievements SteamLeaderboardControl ************************************************************

    public void GetSelectedLeaderboard()
    {

        DatabaseHandler.Instance.GetChapterScores(GameManager.Instance.GetSelectedChapter());
    }

    /// <summary>
    /// Clears all ten rows to empty strings while a fetch is pending. nameTexts and timeTexts need
    /// at least ten entries each.
    /// </summary>
    public void SetEmptyLeaderboard()
    {
        for (int i = 0; i < 10; i++)
        {
            nameTexts[i].text = "";
            timeTexts[i].text = "";
        }
    }

    /// <summary>
    /// Writes up to ten scores in list order, and rows past the list show "-". For example, three
    /// scores fill rows 0 to 2 and rows 3 to 9 get "-". A null list turns every row into "-".
    /// </summary>
    public void SetLeaderboard(List<DatabaseHandler.Score> scores)
    {
        for (int i = 0; i < 10; i++)
        {
            if (scores != null)
            {

                if (i < scores.Count)
                {
                    nameTexts[i].text = scores[i].name;
                    timeTexts[i].text = scores[i].score;
                }
                else
                {
                    nameTexts[i].text = "-";
                    timeTexts[i].text = "-";
                }
            }
            else
            {
                nameTexts[i].text = "-";
                timeTexts[i].text = "-";
            }
        }
    }
}
