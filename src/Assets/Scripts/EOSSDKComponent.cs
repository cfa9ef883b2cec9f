/*
 * Connects the game to Epic Online Services and exposes achievement unlocks, stat ingestion and
 * leaderboard queries. Initialize sets up the SDK, creates the platform and starts an Auth login,
 * whose callback chains into a Connect login (creating a device id or a new user first if needed)
 * that finally yields the product user id. The SDK delivers these asynchronous callbacks during
 * PlatformInterface.Tick, which Update calls every 0.1 s while useEpicClient is true, so the whole
 * login chain depends on Update running. The static platform and product user id are shared with
 * the static callbacks, and the achievement, stat and leaderboard methods need the Connect login
 * to have finished first.
 */
using System;
using Epic.OnlineServices;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Leaderboards;
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.Stats;
using UnityEngine;

public class EOSSDKComponent : MonoBehaviour
{
    /// <summary>
    /// Product name and version go to PlatformInterface.Initialize; the ids and client credentials
    /// below go to PlatformInterface.Create.
    /// </summary>
    public string m_ProductName = "MyApplication";
    public string m_ProductVersion = "1.0";
    public string m_ProductId = "";
    public string m_SandboxId = "";
    public string m_DeploymentId = "";
    public string m_ClientId = "";
    public string m_ClientSecret = "";
    /// <summary>
    /// Id and token for the Auth login, passed as given together with the credential type below.
    /// </summary>
    public string m_LoginCredentialId;
    public string m_LoginCredentialToken;
    public LoginCredentialType m_LoginCredentialType = LoginCredentialType.AccountPortal;
    /// <summary>
    /// Token for the Connect login: filled only on the Epic credential path from the copied user
    /// auth token, and left null on the device id path.
    /// </summary>
    private string connectInterfaceCredentialToken = null;
    /// <summary>
    /// Selects the Connect login path in ConnectInterfaceLogin; the default uses a device id.
    /// </summary>
    public ExternalCredentialType connectInterfaceCredentialType = ExternalCredentialType.DeviceidAccessToken;
    /// <summary>
    /// Static so the static completion callbacks can reach the platform; it is shared by every
    /// instance of this component.
    /// </summary>
    private static PlatformInterface s_PlatformInterface;
    private const float c_PlatformTickInterval = 0.1f;
    /// <summary>
    /// Accumulates frame time until it reaches c_PlatformTickInterval, then resets to zero.
    /// </summary>
    private float m_PlatformTickTimer;
    private bool initialized = false;
    private bool isConnecting = false;
    /// <summary>
    /// Stops ConnectInterfaceLogin from creating the device id again when it re-enters itself from
    /// the CreateDeviceId callback.
    /// </summary>
    private bool deviceIdCreated = false;
    private EpicAccountId localUserId;
    private string localUserAccountIdString;
    private string localUserAccountId;

    /// <summary>
    /// Static so the static stat and leaderboard callbacks can read it; it stays null until a
    /// Connect login or CreateUser succeeds.
    /// </summary>
    private static ProductUserId localUserProductId;
    private string localUserProductIdString;

    /// <summary>
    /// Gates ticking in Update; set back to false just before Initialize throws.
    /// </summary>
    private bool useEpicClient;

    private LeaderboardsHandler leaderboardsHandler;
    /// <summary>
    /// Must run before any other public method here, and throws if the platform cannot be
    /// initialized or created.
    /// </summary>
    public void Initialize()
    {
        useEpicClient = true;
        Result result = PlatformInterface.Initialize(new InitializeOptions()
        {
            ProductName = m_ProductName,
            ProductVersion = m_ProductVersion
        });

        // In the editor an AlreadyConfigured result is accepted, because OnDestroy skips Shutdown
        // there and the SDK stays initialized between play sessions.
        var isEditor = Application.isEditor && result == Result.AlreadyConfigured;
        if (result != Result.Success && !isEditor)
        {
            useEpicClient = false;
            throw new Exception("Failed to initialize platform: " + result);
        }

        // Every SDK log category at the most verbose level is forwarded to the Unity console.
        LoggingInterface.SetLogLevel(LogCategory.AllCategories, LogLevel.VeryVerbose);
        LoggingInterface.SetCallback((LogMessage logMessage) =>
        {
            Debug.Log(logMessage.Message);

        });

        Options options = new Options()
        {
            ProductId = m_ProductId,
            SandboxId = m_SandboxId,
            DeploymentId = m_DeploymentId,
            ClientCredentials = new ClientCredentials()
            {
                ClientId = m_ClientId,
                ClientSecret = m_ClientSecret
            }
        };

        // Create returns null on failure, which is turned into an exception here.
        s_PlatformInterface = PlatformInterface.Create(options);
        if (s_PlatformInterface == null)
        {
            useEpicClient = false;
            throw new Exception("Failed to create platform");
        }

        Epic.OnlineServices.Auth.LoginOptions loginOptions = new Epic.OnlineServices.Auth.LoginOptions()
        {
            Credentials = new Epic.OnlineServices.Auth.Credentials
            {
                Type = m_LoginCredentialType,
                Id = m_LoginCredentialId,
                Token = m_LoginCredentialToken
            }
        };
        loginOptions.ScopeFlags = AuthScopeFlags.BasicProfile;

        // Asynchronous: on success the Epic account id is stored and the Connect login starts,
        // while a failure is only logged and the chain stops.
        s_PlatformInterface.GetAuthInterface().Login(loginOptions, null, (Epic.OnlineServices.Auth.LoginCallbackInfo loginCallbackInfo) =>
        {
            if (loginCallbackInfo.ResultCode == Result.Success)
            {
                Debug.Log("Login succeeded");
                localUserId = loginCallbackInfo.LocalUserId;
                ConnectInterfaceLogin();
            }
            else
            {
                Debug.Log("Login returned " + loginCallbackInfo.ResultCode);
            }
        });
    }

    private void Update()
    {
        if (useEpicClient)
        {
            if (s_PlatformInterface != null)
            {
                m_PlatformTickTimer += Time.deltaTime;
                // At 60 fps (about 0.0167 s per frame) the timer passes 0.1 after 6 frames, so
                // Tick runs roughly every sixth frame; resetting to 0 drops the overshoot.
                if (m_PlatformTickTimer >= c_PlatformTickInterval)
                {
                    m_PlatformTickTimer = 0;
                    s_PlatformInterface.Tick();
                }
            }
        }
    }

    /// <summary>
    /// Picks a credential according to connectInterfaceCredentialType, then starts the Connect
    /// login; on the device id path it may first return early and call itself again from a
    /// callback.
    /// </summary>
    private void ConnectInterfaceLogin()
    {
        Epic.OnlineServices.Connect.LoginOptions options = new Epic.OnlineServices.Connect.LoginOptions();
        if (connectInterfaceCredentialType == ExternalCredentialType.Epic)
        {
            // Attempt to get the User Auth Token which will be used as the ID Token:
            // https://dev.epicgames.com/docs/en-US/game-services/devices-and-user-accounts/external-auth
            if (s_PlatformInterface.GetAuthInterface().CopyUserAuthToken(new Epic.OnlineServices.Auth.CopyUserAuthTokenOptions(), localUserId, out Epic.OnlineServices.Auth.Token authToken) == Result.Success)
            {
                // If the copy fails, an error is logged and the Login below still runs with the
                // field's current value.
                connectInterfaceCredentialToken = authToken.AccessToken;
            }
            else
            {
                Debug.LogError("Failed to retrieve User Auth Token");
            }
        }
        else if (connectInterfaceCredentialType == ExternalCredentialType.DeviceidAccessToken)
        {
            // A device id login needs the device's id, created once on this device, and a name for the user
            if (!deviceIdCreated)
            {
                CreateDeviceIdOptions createDeviceIdOptions = new CreateDeviceIdOptions();
                // The device model is the name of the RuntimePlatform enum value.
                createDeviceIdOptions.DeviceModel = Application.platform.ToString();
                s_PlatformInterface.GetConnectInterface().CreateDeviceId(createDeviceIdOptions, null, (CreateDeviceIdCallbackInfo cb) =>
                {
                    if (cb.ResultCode == Result.Success || cb.ResultCode == Result.DuplicateNotAllowed)
                    {
                        deviceIdCreated = true;
                        ConnectInterfaceLogin();
                    }
                });
                return;
            }
            // The display name comes from the current save file's playerName.
            options.UserLoginInfo = new UserLoginInfo();
            options.UserLoginInfo.DisplayName = PlayerDataHandler.Instance.GetCurrentSaveFile().playerName;
        }

        {
            // Built for both paths; on the device id path the token is left null.
            options.Credentials = new Epic.OnlineServices.Connect.Credentials();
            options.Credentials.Type = connectInterfaceCredentialType;
            options.Credentials.Token = connectInterfaceCredentialToken;

            s_PlatformInterface.GetConnectInterface().Login(options, null, OnConnectInterfaceLogin);
        }
    }

    /// <summary>
    /// On success records the product user id and marks the component as initialized; on any other
    /// result it tries CreateUser with the continuance token.
    /// </summary>
    private void OnConnectInterfaceLogin(Epic.OnlineServices.Connect.LoginCallbackInfo loginCallbackInfo)
    {
        if (loginCallbackInfo.ResultCode == Result.Success)
        {
            Debug.Log("Connect Interface Login succeeded");
            
            // The id is stored only if its string conversion succeeds, yet the initialized flags
            // below are set either way.
            if (loginCallbackInfo.LocalUserId.ToString(out string productUserId) == Result.Success)
            {
                Debug.Log("EOS User Product ID:" + productUserId);
                localUserProductIdString = productUserId;
                localUserProductId = loginCallbackInfo.LocalUserId;
            }
            initialized = true;
            isConnecting = false;
        }
        else
        {
            Debug.Log("Login returned " + loginCallbackInfo.ResultCode + "\nRetrying...");
            CreateUserOptions createUserOptions = new CreateUserOptions();
            // The continuance token from the failed login lets CreateUser make a product user for
            // the same external credential.
            createUserOptions.ContinuanceToken = loginCallbackInfo.ContinuanceToken;
            s_PlatformInterface.GetConnectInterface().CreateUser(createUserOptions, null, (CreateUserCallbackInfo cb) =>
            {
                // A failed CreateUser is logged and ends the login chain.
                if(cb.ResultCode != Result.Success) 
                {
                    Debug.Log(cb.ResultCode);
                    return;
                }
                // The new user's id is stored, then the whole Connect login is repeated, and its
                // success path stores the id again.
                localUserProductId = cb.LocalUserId;
                ConnectInterfaceLogin();
            });
        }
    }

    /// <summary>
    /// Outside the editor the platform is released, cleared and the SDK shut down; in the editor it
    /// is kept, which is why Initialize accepts AlreadyConfigured.
    /// </summary>
    private void OnDestroy()
    {
        if(!Application.isEditor) 
        {
            if (s_PlatformInterface != null)
            {
                s_PlatformInterface.Release();
                s_PlatformInterface = null;

                PlatformInterface.Shutdown();

            }
        }
    }

    /// <summary>
    /// Unlocks one achievement for the Connect product user; s_PlatformInterface and
    /// localUserProductId must already be set by a finished login.
    /// </summary>
    public void TriggerAchievement(string achievementId)
    {
        AchievementsInterface achievementsInterface = s_PlatformInterface.GetAchievementsInterface();
        UnlockAchievementsOptions options = new UnlockAchievementsOptions();

        string[] achievementIds = { achievementId };
        options.AchievementIds = achievementIds;
        options.UserId = localUserProductId;

        Debug.Log("trigger achievement: "+ achievementId);
        achievementsInterface.UnlockAchievements(options, null, UnlockAchievementsReceivedCallbackFn);
    }

    public static void UnlockAchievementsReceivedCallbackFn(OnUnlockAchievementsCompleteCallbackInfo data)
    {
        Debug.Log("Unlocking achievement completed as " + data.ResultCode.ToString());
    }

    /// <summary>
    /// Ingests a chapter time as a stat named from the current chapter, for example index 0 gives
    /// Chapter1, or DarkChapter1 in DARKWORLD mode.
    /// </summary>
    public void AddNewTimeToLeaderboard(float time) 
    {
        StatsInterface statsInterface = s_PlatformInterface.GetStatsInterface();
        IngestStatOptions ingestOptions = new IngestStatOptions();
        string statName = "Chapter" + (GameManager.Instance.GetCurrentChapterIndex() + 1);
        if(GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD)) 
        {
            statName = "DarkChapter" + (GameManager.Instance.GetCurrentChapterIndex() + 1);
        }

        IngestData timeStat = new IngestData();
        timeStat.StatName = statName;
        // The cast truncates toward zero, so a time of 83.9 is ingested as 83.
        timeStat.IngestAmount = (int)time;
        IngestData[] stats = { timeStat };
        ingestOptions.Stats = stats;
        // The local product user is both the source and the target of the ingested stat.
        ingestOptions.LocalUserId = localUserProductId;
        ingestOptions.TargetUserId = localUserProductId;
        Debug.Log("Adding new time to Leaderboard " + statName +" : " + timeStat.IngestAmount);
        statsInterface.IngestStat(ingestOptions, null, IngestStatCompleted);
    }

    public static void IngestStatCompleted(IngestStatCompleteCallbackInfo info) 
    {
        Debug.Log("Adding stat: " + info.ResultCode);
    }

    /// <summary>
    /// Stores the handler, then starts two independent queries, Chapter1 stats for the local user
    /// and leaderboard ranks; their callbacks may finish in either order and only log their
    /// results.
    /// </summary>
    public void GetScoresFromLeaderboard(string leaderboardName, LeaderboardsHandler handler)
    {
        leaderboardsHandler = handler;
        LeaderboardsInterface leaderboardsInterface = s_PlatformInterface.GetLeaderboardsInterface();

        //Query the server for the leaderboard ranks
        QueryLeaderboardRanksOptions options = new QueryLeaderboardRanksOptions();
        options.LeaderboardId = leaderboardName;
        options.LocalUserId = localUserProductId;

        StatsInterface statsInterface = s_PlatformInterface.GetStatsInterface();
        QueryStatsOptions statsOptions = new QueryStatsOptions();
        statsOptions.LocalUserId = localUserProductId;
        statsOptions.TargetUserId = localUserProductId;
        string[] stats = { "Chapter1" };
        statsOptions.StatNames = stats;

        statsInterface.QueryStats(statsOptions, null, StatsQueryCompleted);

        leaderboardsInterface.QueryLeaderboardRanks(options, null, GetScoresCompleted);
    }

    /// <summary>
    /// Runs whatever the result code, and copies and logs the first cached stat for the local user
    /// if one exists.
    /// </summary>
    public static void StatsQueryCompleted(OnQueryStatsCompleteCallbackInfo info) 
    {
        Debug.Log("stats query: " + info.ResultCode);
        StatsInterface statsInterface = s_PlatformInterface.GetStatsInterface();

        CopyStatByIndexOptions copyOptions = new CopyStatByIndexOptions();
        copyOptions.StatIndex = 0;
        copyOptions.TargetUserId = localUserProductId;

        statsInterface.CopyStatByIndex(copyOptions, out Stat stat);
        if (stat != null)
        {
            Debug.Log("Stat: " + stat.Name + " / " + stat.Value);
        }
    }

    /// <summary>
    /// Copies and logs the record at index 0 of the cached leaderboard ranks, if any, whatever the
    /// result code.
    /// </summary>
    public static void GetScoresCompleted(OnQueryLeaderboardRanksCompleteCallbackInfo info)
    {
        LeaderboardsInterface leaderboardsInterface = s_PlatformInterface.GetLeaderboardsInterface();
        LeaderboardRecord record;

        CopyLeaderboardRecordByIndexOptions copyOptions = new CopyLeaderboardRecordByIndexOptions();
        copyOptions.LeaderboardRecordIndex = 0;

        leaderboardsInterface.CopyLeaderboardRecordByIndex(copyOptions, out record);

        Debug.Log("Getting scores: " + info.ResultCode);
        if (record != null)
        {
            Debug.Log("rank: " + record.Rank + " / score: " + record.Score);
        }
    }

}
