// Stand-in for spine-unity: skeleton components that advance their AnimationState on the host's clock, data and animation reference assets.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData data;
        public SkeletonData GetSkeletonData(bool quiet) => data ??= new SkeletonData();
        internal static SkeletonData Of(SkeletonDataAsset asset) => asset != null ? asset.GetSkeletonData(true) : SkeletonData.Default;
    }

    public class AnimationReferenceAsset : ScriptableObject
    {
        [SerializeField] protected SkeletonDataAsset skeletonDataAsset;
        [SerializeField] protected string animationName;
        public Animation Animation => SkeletonDataAsset.Of(skeletonDataAsset).FindAnimation(string.IsNullOrEmpty(animationName) ? name : animationName);
        public static implicit operator Animation(AnimationReferenceAsset asset) => asset.Animation;
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton _skeleton;
        public Skeleton Skeleton { get { Initialize(false); return _skeleton; } }
        public Skeleton skeleton => Skeleton;

        public virtual void Initialize(bool overwrite)
        {
            if (_skeleton != null && !overwrite) return;
            _skeleton = new Skeleton(SkeletonDataAsset.Of(skeletonDataAsset));
        }

        void Awake() { Initialize(false); }

        // The mesh is not built: there is nothing to draw.
        public void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
        public bool loop;
        public bool useUnscaledTimeScale;
        [SerializeField] string _animationName;
        AnimationState _state;
        public AnimationState AnimationState { get { Initialize(false); return _state; } }
        public AnimationState state => AnimationState;

        public string AnimationName
        {
            get { var e = AnimationState.GetCurrent(0); return e == null ? null : e.Animation.Name; }
            set
            {
                if (AnimationName == value) return;
                if (string.IsNullOrEmpty(value)) _state.ClearTracks();
                else _state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (_state != null && !overwrite) return;
            base.Initialize(true);
            _state = new AnimationState(new AnimationStateData(SkeletonDataAsset.Of(skeletonDataAsset)));
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        void Update()
        {
            AnimationState.Update((useUnscaledTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool unscaledTime;
        Skeleton _skeleton;
        AnimationState _state;
        public Skeleton Skeleton { get { Initialize(false); return _skeleton; } }
        public AnimationState AnimationState { get { Initialize(false); return _state; } }
        public SkeletonData SkeletonData => Skeleton.Data;

        public void Initialize(bool overwrite)
        {
            if (_skeleton != null && !overwrite) return;
            var data = SkeletonDataAsset.Of(skeletonDataAsset);
            _skeleton = new Skeleton(data);
            _state = new AnimationState(new AnimationStateData(data));
            if (!string.IsNullOrEmpty(startingAnimation)) _state.SetAnimation(0, startingAnimation, startingLoop);
        }

        void Awake() { Initialize(false); }

        void Update()
        {
            AnimationState.Update((unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
        }

        // The mesh is not built: there is nothing to draw.
        public void LateUpdate() { }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r; skeleton.G = color.g; skeleton.B = color.b; skeleton.A = color.a;
        }
    }

    public class SpineEvent : System.Attribute
    {
        public SpineEvent(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false, bool audioOnly = false) { }
    }
}

namespace Spine.Unity.Examples
{
    public class SkeletonGhost : MonoBehaviour
    {
        public Color32 color = new Color32(255, 255, 255, 0);
    }
}
