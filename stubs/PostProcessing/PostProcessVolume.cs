// Stand-in for Post Processing Stack v2: a volume that keeps its weight (and enabled) as state.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }
}
