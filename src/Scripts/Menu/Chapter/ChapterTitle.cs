/*
 * Sets the text of the required LocalizedText to the entry of localizedChapterTitles at
 * GameManager's selected chapter. It fetches the component itself if Start has not run yet.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(LocalizedText))]
public class ChapterTitle : MonoBehaviour
{
    [SerializeField]
    private string[] localizedChapterTitles;

    private LocalizedText chapterTitle;

    void Start()
    {
        chapterTitle = GetComponent<LocalizedText>();
    }

    public void SetChapterTitle()
    {
        if(chapterTitle == null)
        {
            chapterTitle = GetComponent<LocalizedText>();
        }

        chapterTitle.SetNewText(localizedChapterTitles[GameManager.Instance.GetSelectedChapter()]);
    }
}
