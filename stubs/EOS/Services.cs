// Stand-in for Epic Online Services: achievements, stats (each user's best, lowest value) and leaderboards ranked from those stats, kept in memory; answers on the next Tick.
using System;
using System.Collections.Generic;
using System.Linq;
using Epic.OnlineServices.Leaderboards;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.Stats;

namespace Epic.OnlineServices.Achievements
{
    public class UnlockAchievementsOptions
    {
        public ProductUserId UserId { get; set; }
        public string[] AchievementIds { get; set; }
    }

    public class OnUnlockAchievementsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
    }

    public delegate void OnUnlockAchievementsCompleteCallback(OnUnlockAchievementsCompleteCallbackInfo data);

    public sealed class AchievementsInterface
    {
        static readonly HashSet<string> unlocked = new HashSet<string>();
        readonly PlatformInterface platform;
        internal AchievementsInterface(PlatformInterface platform) { this.platform = platform; }

        public void UnlockAchievements(UnlockAchievementsOptions options, object clientData, OnUnlockAchievementsCompleteCallback completionDelegate)
        {
            var ids = options?.AchievementIds?.ToArray();
            // Only ProductUserId.Local is accepted and any other user gives InvalidUser, since the
            // stub has one user while the real service serves any logged-in user.
            var result = ids == null ? Result.InvalidParameters : options.UserId != ProductUserId.Local ? Result.InvalidUser : Result.Success;
            platform.Later(() =>
            {
                if (result == Result.Success) unlocked.UnionWith(ids);
                // clientData is not passed back: this info has only ResultCode, while the SDK's
                // callback info also carries ClientData.
                completionDelegate?.Invoke(new OnUnlockAchievementsCompleteCallbackInfo { ResultCode = result });
            });
        }
    }
}

namespace Epic.OnlineServices.Stats
{
    public class IngestData
    {
        public string StatName { get; set; }
        public int IngestAmount { get; set; }
    }

    public class IngestStatOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public IngestData[] Stats { get; set; }
        public ProductUserId TargetUserId { get; set; }
    }

    public class QueryStatsOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public string[] StatNames { get; set; }
        public ProductUserId TargetUserId { get; set; }
    }

    public class CopyStatByIndexOptions
    {
        public ProductUserId TargetUserId { get; set; }
        public uint StatIndex { get; set; }
    }

    public class Stat
    {
        public string Name { get; set; }
        public int Value { get; set; }
    }

    public class IngestStatCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
    }

    public class OnQueryStatsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
    }

    // The completion delegates OnIngestStatCompleteCallback and OnQueryStatsCompleteCallback are declared in src/EOS, which this assembly cannot see.
    public sealed class StatsInterface
    {
        internal class Kept { public ProductUserId User; public int Value; }
        internal static readonly Dictionary<string, List<Kept>> Values = new Dictionary<string, List<Kept>>();
        readonly PlatformInterface platform;
        ProductUserId queriedUser;
        List<Stat> queried = new List<Stat>();
        internal StatsInterface(PlatformInterface platform) { this.platform = platform; }

        public void IngestStat(IngestStatOptions options, object clientData, Action<IngestStatCompleteCallbackInfo> completionDelegate)
        {
            var data = options?.Stats?.Select(d => new Stat { Name = d.StatName, Value = d.IngestAmount }).ToArray();
            var result = data == null || data.Any(d => d.Name == null) ? Result.InvalidParameters
                : options.LocalUserId != ProductUserId.Local || options.TargetUserId != ProductUserId.Local ? Result.InvalidUser : Result.Success;
            platform.Later(() =>
            {
                if (result == Result.Success) foreach (var d in data) Keep(d.Name, options.TargetUserId, d.Value);
                completionDelegate?.Invoke(new IngestStatCompleteCallbackInfo { ResultCode = result });
            });
        }

        /// <summary>
        /// Each user keeps the lowest value ever ingested, whatever the stat. The real service
        /// aggregates according to the stat's configured type (sum, latest, min or max). Example:
        /// ingesting 90, then 75, then 80 keeps 75.
        /// </summary>
        static void Keep(string name, ProductUserId user, int value)
        {
            if (!Values.TryGetValue(name, out var kept)) Values[name] = kept = new List<Kept>();
            var mine = kept.Find(k => k.User == user);
            if (mine == null) kept.Add(new Kept { User = user, Value = value });
            else mine.Value = Math.Min(mine.Value, value);
        }

        public void QueryStats(QueryStatsOptions options, object clientData, Action<OnQueryStatsCompleteCallbackInfo> completionDelegate)
        {
            var user = options?.TargetUserId;
            var names = options?.StatNames?.ToArray();
            // LocalUserId is ignored here, and only the local user can be queried.
            var result = options == null ? Result.InvalidParameters : user != ProductUserId.Local ? Result.InvalidUser : Result.Success;
            platform.Later(() =>
            {
                if (result == Result.Success)
                {
                    queriedUser = user;
                    queried = new List<Stat>();
                    foreach (var n in (names ?? Values.Keys.ToArray()).Distinct())
                        if (n != null && Values.TryGetValue(n, out var kept) && kept.Find(k => k.User == user) is Kept mine) queried.Add(new Stat { Name = n, Value = mine.Value });
                }
                completionDelegate?.Invoke(new OnQueryStatsCompleteCallbackInfo { ResultCode = result });
            });
        }

        public Result CopyStatByIndex(CopyStatByIndexOptions options, out Stat outStat)
        {
            outStat = null;
            if (options == null || options.TargetUserId != queriedUser || options.StatIndex >= queried.Count) return Result.NotFound;
            var s = queried[(int)options.StatIndex];
            outStat = new Stat { Name = s.Name, Value = s.Value };
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.Leaderboards
{
    public class QueryLeaderboardRanksOptions
    {
        public string LeaderboardId { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public class CopyLeaderboardRecordByIndexOptions
    {
        public uint LeaderboardRecordIndex { get; set; }
    }

    public class LeaderboardRecord
    {
        public ProductUserId UserId { get; set; }
        public uint Rank { get; set; }
        public int Score { get; set; }
        public string UserDisplayName { get; set; }
    }

    public class OnQueryLeaderboardRanksCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
    }

    public delegate void OnQueryLeaderboardRanksCompleteCallback(OnQueryLeaderboardRanksCompleteCallbackInfo data);

    public sealed class LeaderboardsInterface
    {
        internal static readonly Dictionary<string, string> StatOf = new Dictionary<string, string>();
        readonly PlatformInterface platform;
        List<LeaderboardRecord> records = new List<LeaderboardRecord>();
        internal LeaderboardsInterface(PlatformInterface platform) { this.platform = platform; }

        // A leaderboard ranks its stat's kept values, lowest first; an id not defined through Host.Eos names the stat of that name.
        public void QueryLeaderboardRanks(QueryLeaderboardRanksOptions options, object clientData, OnQueryLeaderboardRanksCompleteCallback completionDelegate)
        {
            var id = options?.LeaderboardId;
            platform.Later(() =>
            {
                var result = Result.InvalidParameters;
                if (id != null)
                {
                    var defined = StatOf.TryGetValue(id, out var stat) || StatsInterface.Values.ContainsKey(stat = id);
                    StatsInterface.Values.TryGetValue(stat, out var kept);
                    result = defined ? Result.Success : Result.NotFound;
                    // Records are always ranked ascending by value, whereas real leaderboards
                    // follow their configured order. The local user's display name here is the
                    // operating-system user name, not the account's display name.
                    records = (kept ?? new List<StatsInterface.Kept>()).OrderBy(k => k.Value)
                        .Select((k, i) => new LeaderboardRecord { UserId = k.User, Rank = (uint)i + 1, Score = k.Value, UserDisplayName = k.User == ProductUserId.Local ? Environment.UserName : k.User.ToString() })
                        .ToList();
                }
                completionDelegate?.Invoke(new OnQueryLeaderboardRanksCompleteCallbackInfo { ResultCode = result });
            });
        }

        public Result CopyLeaderboardRecordByIndex(CopyLeaderboardRecordByIndexOptions options, out LeaderboardRecord outLeaderboardRecord)
        {
            outLeaderboardRecord = null;
            if (options == null || options.LeaderboardRecordIndex >= records.Count) return Result.NotFound;
            var r = records[(int)options.LeaderboardRecordIndex];
            outLeaderboardRecord = new LeaderboardRecord { UserId = r.UserId, Rank = r.Rank, Score = r.Score, UserDisplayName = r.UserDisplayName };
            return Result.Success;
        }
    }
}

namespace Host
{
    public static class Eos
    {
        // Defines an EOS leaderboard as ranking the given stat, as the developer portal does.
        public static void Leaderboard(string leaderboardId, string statName) { LeaderboardsInterface.StatOf[leaderboardId] = statName; }
    }
}
