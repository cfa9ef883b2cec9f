// Stand-in for UnityEngine.Video: a VideoPlayer plays its clip on the host's clock and reports its end; no picture.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; }
        public double frameRate { get; }
        public VideoClip() { }
        public VideoClip(double length, double frameRate = 0) { this.length = length; this.frameRate = frameRate; }
    }

    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;

        VideoClip current;
        bool preparing;

        public VideoClip clip { get => current; set { current = value; isPrepared = false; time = 0; } }
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public double length => current != null ? current.length : 0;
        double rate => current != null ? current.frameRate : 0;
        public long frame { get => (long)(time * rate); set => time = rate > 0 ? value / rate : 0; }

        public void Prepare() { if (!isPrepared) preparing = true; }
        public void Play() { Prepare(); isPlaying = true; }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = preparing = isPrepared = false; time = 0; }

        void Update()
        {
            // Preparation completes on the next Update, so prepareCompleted fires one frame after
            // Prepare or Play; in Unity, it fires once the clip has actually loaded.
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time < length) return;
            if (isLooping) time = 0; else { time = length; isPlaying = false; }
            loopPointReached?.Invoke(this);
        }
    }
}
