// Stand-in for UnityEngine.SceneManagement: loaded scenes kept by name or path, filled by builders registered in Host.Scenes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        SceneManager.Data D => SceneManager.Get(handle);
        public string name => D?.name;
        public string path => D?.path;
        public bool isLoaded => D != null;
        public bool IsValid() => D != null;
        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return GameObject.all.FindAll(g => !g.dead && g.transform.parent == null && g.sc.handle == h && h != 0).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal class Data { public string name, path; }
        static readonly Dictionary<int, Data> data = new Dictionary<int, Data>();
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<AsyncOperation> ops = new List<AsyncOperation>();
        static int next;
        internal static Scene persistent, ddol, active, building;
        internal static Scene current => building.IsValid() ? building : active;

        static SceneManager() => Reset();

        internal static void Reset()
        {
            data.Clear(); loaded.Clear(); ops.Clear();
            // Objects made before any load, or outside a scene build, land in this scene named
            // Persistent, which Single loads never unload. Unity has no such scene; play starts in
            // the first scene of the build.
            persistent = active = Make("Persistent", "Persistent");
            loaded.Add(persistent);
            ddol = Make("DontDestroyOnLoad", "DontDestroyOnLoad");
            building = default;
        }

        static Scene Make(string name, string path)
        {
            data[++next] = new Data { name = name, path = path };
            return new Scene(next);
        }

        internal static Data Get(int handle) => data.TryGetValue(handle, out var d) ? d : null;
        internal static string Key(string nameOrPath) => Path.GetFileNameWithoutExtension(nameOrPath ?? "");

        /// <summary>
        /// Only the file name is compared here, case-insensitively, so two paths with the same file
        /// name find the same scene. Unity matches the full asset path.
        /// </summary>
        public static Scene GetSceneByPath(string scenePath) =>
            loaded.Find(s => string.Equals(s.name, Key(scenePath), StringComparison.OrdinalIgnoreCase));

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation { load = true, frame = Time.frameCount };
            op.run = () =>
            {
                Host.Scenes.builders.TryGetValue(Key(sceneName), out var reg);
                if (mode == LoadSceneMode.Single)
                    foreach (var o in loaded.ToArray()) if (o != persistent) Unload(o);
                // A name with no registered builder still loads here, as an empty scene that in
                // Single mode replaces the others. Unity logs an error for a scene not in the
                // build list and loads nothing.
                var s = Make(Key(sceneName), sceneName.Contains('/') || reg.path == null ? sceneName : reg.path);
                loaded.Add(s);
                if (mode == LoadSceneMode.Single) active = s;
                building = s;
                try { reg.builder?.Invoke(s); }
                catch (Exception e) { Host.Messages.Report(e); }
                finally { building = default; }
                var made = GameObject.all.FindAll(g => g.deferred);
                foreach (var g in made) g.deferred = false;
                foreach (var g in made) if (g.activeInHierarchy) Host.Engine.Activate(g);
            };
            ops.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var s = GetSceneByPath(sceneName);
            if (!s.IsValid()) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation { frame = Time.frameCount };
            op.run = () => { if (s.isLoaded) Unload(s); };
            ops.Add(op);
            return op;
        }

        static void Unload(Scene s)
        {
            foreach (var g in s.GetRootGameObjects()) Host.Engine.Kill(g);
            loaded.Remove(s);
            data.Remove(s.handle);
            if (active == s) active = persistent;
        }

        internal static void Process()
        {
            while (ops.Count > 0 && ops[0].frame < Time.frameCount)
            {
                var op = ops[0];
                if (op.load && !op.allowSceneActivation) { op.progress = 0.9f; return; }
                ops.RemoveAt(0);
                op.run();
                op.Finish();
            }
        }
    }
}

namespace Host
{
    public static class Scenes
    {
        internal static readonly Dictionary<string, (string path, Action<UnityEngine.SceneManagement.Scene> builder)> builders =
            new Dictionary<string, (string, Action<UnityEngine.SceneManagement.Scene>)>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string sceneNameOrPath, Action<UnityEngine.SceneManagement.Scene> builder) =>
            builders[UnityEngine.SceneManagement.SceneManager.Key(sceneNameOrPath)] = (sceneNameOrPath.Contains('/') ? sceneNameOrPath : null, builder);
    }
}
