// Stand-in for Epic Online Services: the platform (callbacks queued and delivered on the next Tick), ids of the one local user, logging settings.
using System;
using System.Collections.Generic;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Leaderboards;
using Epic.OnlineServices.Stats;

namespace Epic.OnlineServices
{
    public enum Result { Success = 0, InvalidAuth = 4, InvalidParameters = 10, InvalidUser = 3, NotConfigured = 14, AlreadyConfigured = 15, NotFound = 18, DuplicateNotAllowed = 24 }

    public enum ExternalCredentialType { Epic = 0, DeviceidAccessToken = 10 }

    public sealed class EpicAccountId
    {
        internal static readonly EpicAccountId Local = new EpicAccountId { id = "e9c7b1d2a4f64c3e8b5a0d1f2c3b4a51" };
        string id;
        public Result ToString(out string outBuffer) { outBuffer = id; return Result.Success; }
        public override string ToString() { return id; }
    }

    public sealed class ProductUserId
    {
        internal static readonly ProductUserId Local = new ProductUserId { id = "0002a7f3c5d94e1b9c6f8a2e4d1b3c57" };
        string id;
        public Result ToString(out string outBuffer) { outBuffer = id; return Result.Success; }
        public override string ToString() { return id; }
    }

    public sealed class ContinuanceToken { }
}

namespace Epic.OnlineServices.Platform
{
    public class InitializeOptions
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
    }

    public class ClientCredentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class Options
    {
        public string ProductId { get; set; }
        public string SandboxId { get; set; }
        public string DeploymentId { get; set; }
        public ClientCredentials ClientCredentials { get; set; }
    }

    public sealed class PlatformInterface
    {
        static bool initialized;
        readonly Queue<Action> pending = new Queue<Action>();
        AuthInterface auth;
        ConnectInterface connect;
        AchievementsInterface achievements;
        StatsInterface stats;
        LeaderboardsInterface leaderboards;

        public static Result Initialize(InitializeOptions options)
        {
            if (options == null || string.IsNullOrEmpty(options.ProductName)) return Result.InvalidParameters;
            if (initialized) return Result.AlreadyConfigured;
            initialized = true;
            return Result.Success;
        }

        public static Result Shutdown()
        {
            if (!initialized) return Result.NotConfigured;
            initialized = false;
            return Result.Success;
        }

        public static PlatformInterface Create(Options options)
        {
            return initialized && options != null ? new PlatformInterface() : null;
        }

        public void Tick()
        {
            for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
        }

        public void Release() { pending.Clear(); }

        internal void Later(Action deliver) { pending.Enqueue(deliver); }

        public AuthInterface GetAuthInterface() { return auth ??= new AuthInterface(this); }
        public ConnectInterface GetConnectInterface() { return connect ??= new ConnectInterface(this); }
        public AchievementsInterface GetAchievementsInterface() { return achievements ??= new AchievementsInterface(this); }
        public StatsInterface GetStatsInterface() { return stats ??= new StatsInterface(this); }
        public LeaderboardsInterface GetLeaderboardsInterface() { return leaderboards ??= new LeaderboardsInterface(this); }
    }
}

namespace Epic.OnlineServices.Logging
{
    public enum LogCategory { AllCategories = 0x7fffffff }

    public enum LogLevel { Off = 0, Fatal = 100, Error = 200, Warning = 300, Info = 400, Verbose = 500, VeryVerbose = 600 }

    public class LogMessage
    {
        public string Category { get; set; }
        public string Message { get; set; }
        public LogLevel Level { get; set; }
    }

    public static class LoggingInterface
    {
        static LogLevel Level = LogLevel.Info;
        static Action<LogMessage> Callback;  // LogMessageFunc is declared in src/EOS, which this assembly cannot see.

        /// <summary>
        /// The category is ignored, so one level covers every category, whereas EOS keeps a level
        /// per category.
        /// </summary>
        public static Result SetLogLevel(LogCategory logCategory, LogLevel logLevel) { Level = logLevel; return Result.Success; }
        public static Result SetCallback(Action<LogMessage> callback) { Callback = callback; return Result.Success; }

        internal static void Write(string category, LogLevel level, string message)
        {
            if (Callback != null && level != LogLevel.Off && level <= Level) Callback(new LogMessage { Category = category, Message = message, Level = level });
        }
    }
}
