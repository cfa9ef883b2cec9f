/*
 * Coordinates a set of SelectChapterButton entries and supplies the indicator sprites that
 * ChapterMenuButton reads. Each time the object is enabled, it deselects all entries and refreshes
 * their stats. Selection focus goes through the EventSystem and is copied into GameManager's
 * selected chapter. In dark world mode, a story instance hands focus to its linked dark instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChapterSelect : MonoBehaviour
{
    [SerializeField]
    private SelectChapterButton[] chapters;

    public Sprite selectedIndicatorSprite;
    public Sprite notSelectedIndicatorSprite;
    public Sprite lockedIndicatorSprite;

    [SerializeField]
    private bool isDarkChapterSelect;

    [SerializeField]
    private ChapterSelect darkChapterSelect;

    [SerializeField]
    private Menu menu;

    private DarkModeChaptersMenu darkModeButton;

    private ChapterMenuButton selectedChapter;

    private int selectionIndex;

    private void Awake()
    {
        darkModeButton = GetComponentInParent<DarkModeChaptersMenu>();
    }

    private void OnEnable()
    {
        SetSelectionOnOpen();
    }

    private void SetChapterStats()
    {
        for(int i = 0; i < chapters.Length; i++)
        {
            chapters[i].SetInfo();  
        }
    }

    public void SetSelectionOnOpen()
    {
        DeselectChapters();

        SetChapterStats();
    }

    /// <summary>
    /// Stores the index used by the focus methods below and reports it to GameManager at once.
    /// </summary>
    public void SetSelection(int index)
    {
        selectionIndex = index;
        GameManager.Instance.SetSelectedChapter(selectionIndex);

        SetSelection();
    }

    public void SetSelectedChapterButton()
    {
        // The dark instance always takes this branch through isDarkChapterSelect, so delegating to
        // it below does not loop back.
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY) || isDarkChapterSelect)
        {
            EventSystem.current.SetSelectedGameObject(chapters[selectionIndex].gameObject);

            GameManager.Instance.SetSelectedChapter(selectionIndex);
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            darkChapterSelect.SetSelectedChapterButton();
        }
    }

    public void SetSelectedDemoChapterButton()
    {
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY) || isDarkChapterSelect)
        {
            EventSystem.current.SetSelectedGameObject(chapters[selectionIndex].gameObject);

            GameManager.Instance.SetSelectedChapter(selectionIndex);
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            // In dark world mode this focuses the fourth entry of chapters, so the array needs at
            // least four buttons. It leaves GameManager's selected chapter unchanged.
            EventSystem.current.SetSelectedGameObject(chapters[3].gameObject);


        }

    }

    private void SetSelection()
    {
    }

    public void SetAllChaptersNotSelected()
    {
        foreach (SelectChapterButton button in chapters)
        {
            button.SetIsSelected(false);
        }
    }
    private void DeselectChapters()
    {
        
        foreach (SelectChapterButton button in chapters)
        {
            button.DeSelectOnOpeningMenu();
        }

        
    }
}
