/*
 * Drives one chapter tile in the chapter menu. It switches the tile sprite, the indicator sprite,
 * the fade overlay, the stats panel and the animator flags between selected and unselected looks.
 * Locked or unlocked variants are chosen from the current save file's entry at chapterIndex, and
 * indicator sprites come from the ChapterSelect in a parent. A press does nothing until
 * ActivateButton has run, because only ActivateButton sets unlocked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChapterMenuButton : MonoBehaviour
{
    [SerializeField]
    private int chapterIndex;

    [SerializeField]
    private Image chapterImage;

    [SerializeField]
    private TextMeshProUGUI chapterTitleText;

    [SerializeField]
    private TextMeshProUGUI bestTimeText;
    [SerializeField]
    private TextMeshProUGUI coinsCollectedText;
    [SerializeField]
    private TextMeshProUGUI deathCountText;

    [SerializeField]
    private Sprite selectedSprite;
    [SerializeField]
    private Sprite notSelectedSprite;

    [SerializeField]
    private Sprite lockedSelectedSprite;
    [SerializeField]
    private Sprite lockedNotSelectedSprite;

    [SerializeField] 
    private Image blackFadeImage;

    [SerializeField]
    private GameObject chapterStats;

    [SerializeField]
    private Image chapterSelectIndicator;

    public UnityEvent OnPress;

    
    private bool isActive;
    private bool unlocked;

    private Animator animator;
    private Animator indicatorAnimator;

    private ChapterSelect chapterSelect;

    /// <summary>
    /// Every tile starts unselected, with the fade overlay on, the stats hidden and the locked or
    /// unlocked idle sprites. chapterIndex must be a valid index into the save's chapterDatas.
    /// </summary>
    private void Awake()
    {
        animator = GetComponent<Animator>();
        chapterSelect = GetComponentInParent<ChapterSelect>();
        indicatorAnimator = chapterSelectIndicator.GetComponent<Animator>();

        if(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].chapterUnlocked)
        {
            chapterImage.sprite = notSelectedSprite;
            chapterSelectIndicator.sprite = chapterSelect.notSelectedIndicatorSprite;
        }
        else
        {
            chapterImage.sprite = lockedNotSelectedSprite;
            chapterSelectIndicator.sprite = chapterSelect.lockedIndicatorSprite;
        }
            

        blackFadeImage.enabled = true;

        chapterStats.SetActive(false);

    }

    /// <summary>
    /// Ignored while unlocked is false. Otherwise it fires OnPress first and then records the
    /// chapter in GameManager.
    /// </summary>
    public void OnButtonPress()
    {
        if(unlocked)
        {
            OnPress.Invoke();

            GameManager.Instance.SetSelectedChapter(chapterIndex);
        }
    }

    public void ActivateButton()
    {
        if(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].chapterUnlocked)
        {
            chapterStats.SetActive(true);

            unlocked = true;
            chapterImage.sprite = selectedSprite;

            chapterSelectIndicator.sprite = chapterSelect.selectedIndicatorSprite;

            SetInfo(chapterIndex);
        }
        else
        {
            unlocked = false;
            chapterImage.sprite = lockedSelectedSprite;

            chapterSelectIndicator.sprite = chapterSelect.lockedIndicatorSprite;
        }

           isActive = true;
            
            
            // Locked and unlocked tiles alike drop the fade overlay and play their selected
            // animation when activated.
            blackFadeImage.enabled = false;


            indicatorAnimator.SetBool("selected", true);

            if(animator == null)
            {
                animator = GetComponent<Animator>();
            }

            animator.SetBool("selected", true);

            // Moving the tile to the end of its parent's children draws it over its sibling tiles
            // in the UI.
            transform.SetAsLastSibling();
    }

    public void DeactivateButton()
    {
        // Only unlocked tiles clear isActive and hide chapterStats. This matches ActivateButton,
        // which shows the stats only for unlocked chapters.
        if(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].chapterUnlocked)
        {
            isActive = false;
            chapterImage.sprite = notSelectedSprite;

            chapterSelectIndicator.sprite = chapterSelect.notSelectedIndicatorSprite;

            chapterStats.SetActive(false);
        }
        else
        {
            chapterImage.sprite = lockedNotSelectedSprite;

            chapterSelectIndicator.sprite = chapterSelect.lockedIndicatorSprite;
        }

        
            blackFadeImage.enabled = true;
            
        animator.SetBool("selected", false);

        indicatorAnimator.SetBool("selected", false);
    }

    /// <summary>
    /// The parameter hides the chapterIndex field, and each text is skipped when unassigned. Coins
    /// show as the stored percentage plus " %", so 75 becomes "75 %". Best time goes through
    /// FormatTotalTimer with false as its second argument.
    /// </summary>
    public void SetInfo(int chapterIndex)
    {
        //bestTime
        if (bestTimeText)
        {
            bestTimeText.text = PlayerStatsHandler.Instance.FormatTotalTimer(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].bestTime, false);
        }
        //coinsCollected
        if(coinsCollectedText)
        {
            coinsCollectedText.text = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].coinsCollectedPercentage.ToString() + " %";
        }
        //deathCount
        if (deathCountText)
        {
            deathCountText.text = PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].totalDeaths.ToString();
        }
    }
}
