// Stand-in for FMOD for Unity: event instances, buses and emitters keep what plays, each parameter and each volume; no sound.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    internal class EventState
    {
        public string Path;
        public bool Playing, Released;
        public float Volume = 1f;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
    }

    public struct EventInstance
    {
        internal EventState s;
        internal EventInstance(string path) { s = new EventState { Path = path }; }
        public bool isValid() => s != null && !s.Released;
        RESULT Do(Action<EventState> a) { if (!isValid()) return RESULT.ERR_INVALID_HANDLE; a(s); return RESULT.OK; }
        public RESULT start() => Do(e => e.Playing = true);
        /// <summary>
        /// The mode is ignored and the instance stops at once. In FMOD, ALLOWFADEOUT goes through
        /// STOPPING while the fade plays out; here getPlaybackState only ever reports PLAYING or
        /// STOPPED.
        /// </summary>
        public RESULT stop(STOP_MODE mode) => Do(e => e.Playing = false);
        public RESULT release() => Do(e => e.Released = true);
        public RESULT setVolume(float volume) => Do(e => e.Volume = volume);
        public RESULT getVolume(out float volume) { volume = isValid() ? s.Volume : 0f; return Res(); }
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => Do(e => e.Parameters[name] = value);
        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            instance = isValid() ? new ParameterInstance { s = s, name = name } : default;
            return Res();
        }
        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() && s.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return Res();
        }
        RESULT Res() => isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
    }

    public struct ParameterInstance
    {
        internal EventState s;
        internal string name;
        public bool isValid() => s != null && !s.Released;
        public RESULT setValue(float value)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            s.Parameters[name] = value;
            return RESULT.OK;
        }
    }

    internal class BusState { public float Volume = 1f; }

    public struct Bus
    {
        internal BusState s;
        public bool isValid() => s != null;
        public RESULT setVolume(float volume)
        {
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.Volume = volume;
            return RESULT.OK;
        }
        public RESULT getVolume(out float volume)
        {
            volume = s != null ? s.Volume : 0f;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        static readonly Dictionary<string, BusState> buses = new Dictionary<string, BusState>();

        /// <summary>
        /// Any path gives an instance, unlike FMOD for Unity, which throws EventNotFoundException
        /// for an unknown event. GetBus likewise creates a bus for any path instead of throwing
        /// BusNotFoundException.
        /// </summary>
        public static EventInstance CreateInstance(string path) => new EventInstance(path);

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            EventInstance e = CreateInstance(path);
            e.start();
            e.release();
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject) => PlayOneShot(path, gameObject.transform.position);

        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out BusState b)) buses[path] = b = new BusState();
            return new Bus { s = b };
        }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef] public string Event = "";
        EventInstance instance;

        public EventInstance EventInstance => instance;

        void Make() { if (!instance.isValid()) instance = RuntimeManager.CreateInstance(Event); }

        public void Play() { Make(); instance.start(); }

        public void Stop() => instance.stop(STOP_MODE.ALLOWFADEOUT);

        public bool IsPlaying()
        {
            instance.getPlaybackState(out PLAYBACK_STATE state);
            return state == PLAYBACK_STATE.PLAYING;
        }

        public void SetParameter(string name, float value) { Make(); instance.setParameterByName(name, value); }
    }
}
