/*
 * Applies the player's Spine skin by index, using the name "sockman_skin" followed by the index,
 * and writes the chosen index into the current save file. Start restores the saved index. SkinMenu
 * and Sock call SetSkin later and read the index back through GetCurrentSkinIndex.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class SkeletonChangeSkin : MonoBehaviour
{
    SkeletonAnimation skeletonAnimation;
    PlayerParticleController particleController;

    public bool skinCape = true;
    int currentSkinIndex;

    // Start is called before the first frame update
    void Start()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        particleController = GetComponentInParent<PlayerParticleController>();
        SetSkin(PlayerDataHandler.Instance.GetCurrentSaveFile().currentSkinIndex);
    }

    private void SetAttachments()
    {
    }

    public bool SetSkin(int skinIndex)
    {
        // If no skin matches the index, the skeleton, the save file and currentSkinIndex are left
        // unchanged and the method returns false.
        if (skeletonAnimation.Skeleton.Data.FindSkin("sockman_skin" + skinIndex) != null)
        {
            skeletonAnimation.Skeleton.SetSkin("sockman_skin" + skinIndex);
            // Resetting the slots to the setup pose and reapplying the animation state makes the
            // new skin's attachments appear at once.
            skeletonAnimation.Skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            particleController.PlayParticle(PlayerParticleController.PlayerParticles.SPAWN);
            currentSkinIndex = skinIndex; 
            SetAttachments();
            PlayerDataHandler.Instance.GetCurrentSaveFile().currentSkinIndex = skinIndex; 
            return true;
        }

        Debug.Log("Player skin not found on index: " + skinIndex);
        return false;
    }

    public void SetDash(bool _skinCape)
    {
        skinCape = _skinCape;
        SetAttachments();
    }

    public int GetCurrentSkinIndex()
    {
        return currentSkinIndex;
    }
}
