using Spine.Unity;
using UnityEngine;

public class SkeletonAnimationExtras : MonoBehaviour
{
    [SerializeField] private bool useUnscaledTimeScale;

    // Start is called before the first frame update
    void Start()
    {
        var skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (skeletonAnimation != null)
        {
            skeletonAnimation.useUnscaledTimeScale = useUnscaledTimeScale;
        }
    }
}
