/*
 * A menu button for one player skin. UnlockSkin marks the skin acquired and shows the unselected
 * sprite. SelectSkin works only for acquired skins: it shows the selected sprite, previews the
 * skin on a UI skeleton and asks the parent SkinMenu to apply it. Each method re-fetches a null
 * component, so calls that arrive before Awake still work.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SkinButton : MonoBehaviour
{
    [SerializeField] private int skinIndex;
    [SerializeField] private SkeletonGraphic skeletonAnimation;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite notSelectedSprite;

    SkinMenu skinMenu;
    Image skinImage;
    bool skinAcquired;

    void Awake()
    {
        skinMenu = GetComponentInParent<SkinMenu>();
        skinImage = GetComponent<Image>();
    }

    public void SelectSkin()
    {
        if (skinAcquired)
        {
            if (skinImage == null)
            {
                skinImage = GetComponent<Image>();
            }
            skinImage.sprite = selectedSprite;
            skeletonAnimation.Skeleton.SetSkin("sockman_skin" + skinIndex);
            skeletonAnimation.Skeleton.SetSlotsToSetupPose();
            // Calling LateUpdate directly rebuilds the graphic now rather than on the next frame.
            skeletonAnimation.LateUpdate();

            if (skinMenu == null)
            {
                skinMenu = GetComponentInParent<SkinMenu>();
            }
            skinMenu.SetSkin(skinIndex);
        }
    }

    public void UnlockSkin()
    {
        if (skinImage == null)
        {
            skinImage = GetComponent<Image>();
        }
        skinImage.sprite = notSelectedSprite;
        skinAcquired = true;
    }

    public void SetSprite(Sprite sprite)
    {
        if (skinImage == null)
        {
            skinImage = GetComponent<Image>();
        }
        // This does not change skinAcquired, so a button given the locked sprite keeps ignoring
        // SelectSkin until UnlockSkin runs.
        skinImage.sprite = sprite;
    }
}
