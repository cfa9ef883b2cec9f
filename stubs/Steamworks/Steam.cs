// Stand-in for Steamworks (Facepunch.Steamworks 2.x): one local user; achievements and leaderboards kept in memory, call results delivered on RunCallbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public struct AppId
    {
        public uint Value;
        public static implicit operator AppId(uint value) { return new AppId { Value = value }; }
        public static implicit operator uint(AppId id) { return id.Value; }
        public override string ToString() { return Value.ToString(); }
    }

    public struct SteamId
    {
        public ulong Value;
        public static implicit operator SteamId(ulong value) { return new SteamId { Value = value }; }
        public static implicit operator ulong(SteamId id) { return id.Value; }
        public override string ToString() { return Value.ToString(); }
    }

    public struct Friend
    {
        public SteamId Id;
        public Friend(SteamId steamid) { Id = steamid; }
        public string Name { get { return Id.Value == SteamClient.SteamId.Value ? SteamClient.Name : "[unknown]"; } }
        public override string ToString() { return Name + " (" + Id + ")"; }
    }

    public static class SteamClient
    {
        static readonly Queue<Action> pending = new Queue<Action>();
        public static bool IsValid { get; private set; }
        public static AppId AppId { get; private set; }
        public static SteamId SteamId { get { return 76561197960265729UL; } }
        public static string Name { get { return Environment.UserName; } }

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            if (IsValid) throw new Exception("Calling SteamClient.Init but is already initialized");
            AppId = appid;
            IsValid = true;
        }

        public static void RunCallbacks()
        {
            for (int n = pending.Count; n > 0 && IsValid; n--) pending.Dequeue()();
        }

        public static void Shutdown()
        {
            IsValid = false;
            pending.Clear();
        }

        internal static Task<T> Later<T>(Func<T> answer)
        {
            var result = new TaskCompletionSource<T>();
            pending.Enqueue(() => result.SetResult(answer()));
            return result.Task;
        }
    }

    public static class SteamFriends
    {
        public static void OpenStoreOverlay(AppId id)
        {
            Console.WriteLine("Steam overlay: store page of app " + id);
        }
    }

    public static class SteamUserStats
    {
        internal class Row { public SteamId User; public int Score; public int[] Details; }
        internal static readonly HashSet<string> Unlocked = new HashSet<string>();
        static readonly Dictionary<string, List<Row>> boards = new Dictionary<string, List<Row>>();

        public static bool ResetAll(bool includeAchievements)
        {
            if (!SteamClient.IsValid) return false;
            if (includeAchievements) Unlocked.Clear();
            return true;
        }

        public static bool StoreStats() { return SteamClient.IsValid; }
        public static bool RequestCurrentStats() { return SteamClient.IsValid; }

        public static Task<Leaderboard?> FindLeaderboardAsync(string name)
        {
            return SteamClient.Later<Leaderboard?>(() => new Leaderboard(name));
        }

        internal static List<Row> Board(string name)
        {
            if (!boards.TryGetValue(name, out var rows)) boards[name] = rows = new List<Row>();
            return rows;
        }
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        readonly string name;
        public Achievement(string name) { this.name = name; }
        public bool State { get { return SteamUserStats.Unlocked.Contains(name); } }

        public bool Trigger(bool apply = true)
        {
            if (!SteamClient.IsValid) return false;
            SteamUserStats.Unlocked.Add(name);
            return true;
        }
    }

    public struct LeaderboardEntry
    {
        public Friend User;
        public int GlobalRank;
        public int Score;
        public int[] Details;
    }

    public struct LeaderboardUpdate
    {
        public int Score;
        public bool Changed;
        public int NewGlobalRank;
        public int OldGlobalRank;
    }

    public struct Leaderboard
    {
        internal Leaderboard(string name) { Name = name; }
        public string Name { get; }

        // Keeps the user's best (lowest) score; rows stay sorted ascending, earlier submissions first on ties.
        public Task<LeaderboardUpdate?> SubmitScoreAsync(int score, int[] details = null)
        {
            var name = Name;
            return SteamClient.Later<LeaderboardUpdate?>(() =>
            {
                var rows = SteamUserStats.Board(name);
                var me = SteamClient.SteamId.Value;
                int old = rows.FindIndex(r => r.User.Value == me);
                var update = new LeaderboardUpdate { Score = score, OldGlobalRank = old + 1, NewGlobalRank = old + 1 };
                if (old >= 0 && rows[old].Score <= score) return update;
                if (old >= 0) rows.RemoveAt(old);
                int at = rows.FindIndex(r => r.Score > score);
                if (at < 0) at = rows.Count;
                rows.Insert(at, new SteamUserStats.Row { User = me, Score = score, Details = details ?? new int[0] });
                update.Changed = true;
                update.NewGlobalRank = at + 1;
                return update;
            });
        }

        public Task<LeaderboardEntry[]> GetScoresAsync(int count, int offset = 1)
        {
            var name = Name;
            return SteamClient.Later(() => Entries(name, (r, i) => i >= offset - 1 && i < offset - 1 + count));
        }

        public Task<LeaderboardEntry[]> GetScoresAroundUserAsync(int start = -10, int end = 10)
        {
            var name = Name;
            return SteamClient.Later(() =>
            {
                int mine = SteamUserStats.Board(name).FindIndex(r => r.User.Value == SteamClient.SteamId.Value);
                return mine < 0 ? null : Entries(name, (r, i) => i >= mine + start && i <= mine + end);
            });
        }

        // The local user has no Steam friends here, so the friends' board holds the user's own entry.
        public Task<LeaderboardEntry[]> GetScoresFromFriendsAsync()
        {
            var name = Name;
            return SteamClient.Later(() => Entries(name, (r, i) => r.User.Value == SteamClient.SteamId.Value));
        }

        static LeaderboardEntry[] Entries(string name, Func<SteamUserStats.Row, int, bool> pick)
        {
            var found = SteamUserStats.Board(name)
                .Select((r, i) => (r, i)).Where(x => pick(x.r, x.i))
                .Select(x => new LeaderboardEntry { User = new Friend(x.r.User), GlobalRank = x.i + 1, Score = x.r.Score, Details = x.r.Details })
                .ToArray();
            return found.Length == 0 ? null : found;
        }
    }
}
