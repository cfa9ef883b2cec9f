// Stand-in for UnityEngine audio: an AudioSource keeps its clip and settings and plays for the clip's length on the host's clock; no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float started;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - started < clip.length);

        public void Play() { playing = true; started = Time.unscaledTime; }
        public void Stop() => playing = false;
    }
}
