/*
 * On enable, finds the player's SkeletonChangeSkin and sets each button from the save file's
 * acquiredSkins flags. Each button becomes locked, unlocked, or, for the current skin, unlocked,
 * selected and focused. It then runs the sock achievement check. Button i corresponds to skin
 * index i, so acquiredSkins needs at least as many entries as skinButtons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkinMenu : MonoBehaviour
{
    [SerializeField] private SkinButton[] skinButtons;
    [SerializeField] private Sprite skinLocked;

    SkeletonChangeSkin playerChangeSkin;

    void OnEnable()
    {
        playerChangeSkin = Player.Instance.GetComponentInChildren<SkeletonChangeSkin>();
        SetButtons();

        PlayerStatsHandler.Instance.CheckSockAchievements();
    }

    public void SetSkin(int skinIndex)
    {
        playerChangeSkin.SetSkin(skinIndex);
        for (int i = 0; i < skinButtons.Length; i++)
        {
           // The chosen button keeps its selected sprite, and every other acquired button is reset
           // to the unselected sprite.
           if (i != skinIndex && PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[i])
            {
                skinButtons[i].UnlockSkin();  
            }
            
        }
    }

    public void SetButtons()
    {
        for(int i=0; i< skinButtons.Length; i++)
        {
            // The current skin counts as unlocked even when acquiredSkins does not list it.
            if(PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[i] == false && playerChangeSkin.GetCurrentSkinIndex() != i)
            {
                skinButtons[i].SetSprite(skinLocked);
            }
            else if(playerChangeSkin.GetCurrentSkinIndex() == i)
            {
                skinButtons[i].UnlockSkin();
                skinButtons[i].SelectSkin();
                // Gives the current skin's button the EventSystem selection, so menu navigation
                // starts from it.
                EventSystem.current.SetSelectedGameObject(skinButtons[i].gameObject);
            }
            else
            {
                skinButtons[i].UnlockSkin();
            }
        }
    }
}
