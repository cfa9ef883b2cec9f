/*
 * Tints a Spine skeleton with the serialized color, once at Start and again whenever ApplyColor is
 * called; ExecuteInEditMode lets this run in the editor too. ApplyColor finds the
 * SkeletonAnimation on first use and does nothing if there is none.
 */
using UnityEngine;
using Spine.Unity;

[ExecuteInEditMode()]
public class SpineAnimationColor : MonoBehaviour
{
    public Color color = Color.white;

    SkeletonAnimation skeletonAnimation;

    private void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        skeletonAnimation.skeleton.SetColor(color);
    }

    public void ApplyColor()
    {
        if(skeletonAnimation == null)
        {
            skeletonAnimation = GetComponent<SkeletonAnimation>();
        }
        if(skeletonAnimation != null)
        {
            skeletonAnimation.skeleton.SetColor(color);
        }
    }
}
