/*
 * Routes initialization, achievements and leaderboard times to SteamHandler or the EOS SDK
 * component, chosen by gamePlatform in the Inspector. The first instance becomes Instance and
 * later ones destroy their GameObject; Start initializes only the chosen backend.
 */
using UnityEngine;

public class GamePlatformHandler : MonoBehaviour
{
    public enum GamePlatform { Steam, EPIC }

    public static GamePlatformHandler Instance;

    public GamePlatform gamePlatform;
    /// <summary>
    /// Used when gamePlatform is EPIC, and by GetLeaderboardScores for any platform.
    /// </summary>
    [SerializeField] private EOSSDKComponent eosSDKComponent;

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

    private void Start()
    {
        if (gamePlatform == GamePlatform.Steam)
        {
            SteamHandler.Instance.Initialize();
        }
        else if (gamePlatform == GamePlatform.EPIC)
        {
            eosSDKComponent.Initialize();
        }
    }

    public void TriggerAchievement(string achievementId)
    {
        if (gamePlatform == GamePlatform.Steam)
        {
            SteamHandler.Instance.TriggerAchievement(achievementId);
        }
        else if (gamePlatform == GamePlatform.EPIC)
        {
            eosSDKComponent.TriggerAchievement(achievementId);
        }
    }

    public void AddNewTimeToLeaderboard(float time)
    {
        if (gamePlatform == GamePlatform.Steam)
        {
            SteamHandler.Instance.AddNewTimeToLeaderboard(time);
        }
        else if (gamePlatform == GamePlatform.EPIC)
        {
            eosSDKComponent.AddNewTimeToLeaderboard(time);
        }
    }

    /// <summary>
    /// Reading scores always goes to the EOS component, whatever gamePlatform is.
    /// </summary>
    public void GetLeaderboardScores(string leaderboardName, LeaderboardsHandler handler)
    {
        eosSDKComponent.GetScoresFromLeaderboard(leaderboardName, handler);
    }
}
