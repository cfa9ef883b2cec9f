// Stand-in for UnityEngine.ParticleSystem: keeps playing/paused state and the main module's start colour; no particles are simulated.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        bool playing, paused;
        MinMaxGradient startColor = new MinMaxGradient(Color.white);

        public bool isPlaying => playing;
        public bool isEmitting => playing;
        public MainModule main => new MainModule(this);

        ParticleSystem[] Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Targets(withChildren)) { p.playing = true; p.paused = false; }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // stopBehavior is ignored and playback ends at once; in Unity, StopEmitting leaves
            // isPlaying true until the live particles have died.
            foreach (ParticleSystem p in Targets(withChildren)) { p.playing = false; p.paused = false; }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem p in Targets(withChildren)) if (p.playing) { p.playing = false; p.paused = true; }
        }

        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
