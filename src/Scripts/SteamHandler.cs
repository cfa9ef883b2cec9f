/*
 * Connects the game to Steam through the Steamworks C# client and routes achievements, leaderboard
 * times and the store page through it. Initialize must run before the other calls. It picks the
 * demo or full app ID and sets useSteamClient, which the public methods check, so a failed
 * connection turns them into no-ops, or into a browser fallback for the wishlist. Update pumps
 * Steam callbacks each frame so the async leaderboard tasks can finish, and OnDisable closes the
 * connection. Leaderboards are named per chapter, with a separate name prefix for the dark world
 * mode.
 */
using Steamworks;
using System.Threading.Tasks;
using Steamworks.Data;
using UnityEngine;

public class SteamHandler : MonoBehaviour
{
    private const uint DemoAppId = 0u;
    private const uint GameAppId = 0u;

    [SerializeField] private string leaderboardsName = "LeaderboardsChapter";
    [SerializeField] private string darkWorldLeaderboardsName = "LeaderboardsDarkChapter";
    /// <summary>
    /// Set true by Initialize and cleared if SteamClient.Init throws; it gates the Steam calls in
    /// Update, OnDisable and the public methods.
    /// </summary>
    private bool useSteamClient;
    /// <summary>
    /// Last submitted time in whole milliseconds; SubmitScoreToLeaderboards reads it only after its
    /// leaderboard lookup completes.
    /// </summary>
    private int score;
    private int deaths;
    private uint appID;
    public static SteamHandler Instance;

    /// <summary>
    /// The first instance becomes the shared Instance; any later copy destroys its whole GameObject
    /// at once.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void Initialize()
    {
        useSteamClient = true;
        if (GameManager.Instance.IsDemo())
        {
            appID = DemoAppId;
        }
        else
        {
            appID = GameAppId;
        }

        try
        {
            // Client
            SteamClient.Init(appID);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            useSteamClient = false;
        }
    }

    private void Update()
    {
        if (useSteamClient)
        {
            SteamClient.RunCallbacks();
        }
    }

    public bool SteamClientInitialized()
    {
        return useSteamClient;
    }

    void OnDisable()
    {
        if (useSteamClient)
        {
            SteamClient.Shutdown();
            Debug.Log("Close Steam client connection");
        }
    }

    public void ResetSteamData()
    {
        if (useSteamClient)
        {
            // Passing true also resets achievements; StoreStats commits the reset and
            // RequestCurrentStats reloads the cleared values.
            SteamUserStats.ResetAll(true);
            SteamUserStats.StoreStats();
            SteamUserStats.RequestCurrentStats();
        }
    }

    public void TriggerAchievement(string achievementId)
    {
        // Achievements and leaderboards are skipped in the demo build.
        if (useSteamClient && !GameManager.Instance.IsDemo())
        {
            var achievement = new Steamworks.Data.Achievement(achievementId);
            achievement.Trigger();
            Debug.Log("trigger achievement: " + achievementId);
        }
    }

    public void AddNewTimeToLeaderboard(float newTime)
    {
        if (useSteamClient && !GameManager.Instance.IsDemo())
        {
            // Seconds become rounded milliseconds, e.g. 83.4567 s gives 83456.7, stored as 83457.
            // The task is discarded, so submission runs in the background and its result is not
            // observed here.
            score = Mathf.RoundToInt(newTime * 1000);
            _ = SubmitScoreToLeaderboards();
        }
    }

    public void OpenWishlist()
    {
        if (useSteamClient)
        {
            SteamFriends.OpenStoreOverlay(GameAppId);
        }
        else
        {
            Application.OpenURL("https://store.steampowered.com/app/" + GameAppId + "/Sockventure/");
        }
    }

    async Task SubmitScoreToLeaderboards()
    {
        // The chapter index is zero-based, so index 0 posts to the base name plus 1, e.g.
        // LeaderboardsChapter1 with the default field value.
        string leaderboardName = leaderboardsName + (GameManager.Instance.GetCurrentChapterIndex() + 1);

        if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            leaderboardName = darkWorldLeaderboardsName + (GameManager.Instance.GetCurrentChapterIndex() + 1);
        }

        Leaderboard? board = await SteamUserStats.FindLeaderboardAsync(leaderboardName);
        await board.Value.SubmitScoreAsync(score);
    }

    async Task GetScoresAsync(int chapterIndex, bool isDarkWorld)
    {
        string leaderboardName = leaderboardsName + (chapterIndex+1);

        if (isDarkWorld)
        {
            leaderboardName = darkWorldLeaderboardsName + (chapterIndex + 1);
        }
        Leaderboard? board = await SteamUserStats.FindLeaderboardAsync(leaderboardName);

        // Requests the top 20 global entries and only logs them.
        var scores = await board.Value.GetScoresAsync(20);
        Debug.Log("Global Scores:");

        foreach (var score in scores)
        {
            Debug.Log($"{score.GlobalRank}: {score.Score} {score.User}");
        }
    }

    async Task GetScoresFromFriends(int chapterIndex, bool isDarkWorld)
    {
        // The story board is looked up first and replaced by the dark world board when isDarkWorld
        // is set.
        Leaderboard? board = await SteamUserStats.FindLeaderboardAsync(leaderboardsName + (chapterIndex + 1));

        if (isDarkWorld)
        {
            board = await SteamUserStats.FindLeaderboardAsync(darkWorldLeaderboardsName + (chapterIndex + 1));
        } 

        var scores = await board.Value.GetScoresFromFriendsAsync();

        foreach (var score in scores)
        {
            Debug.Log(score.User + " | Rank: " + score.GlobalRank+ " | Time: " + score.Score);
        }
    }

}
