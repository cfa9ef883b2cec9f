/*
 * Picks between continue and start for the selected chapter from the current save's hasContinue
 * flag, reading darkChapterDatas in DARKWORLD mode and chapterDatas otherwise. SetContinueButton
 * shows or hides the continue button and moves UI selection to the matching button.
 * CheckButtonPress invokes StartOrContinue when a continue exists and StartChapter when not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StartChapterButton : MonoBehaviour
{
    [SerializeField] private EventSystem eventSystem;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject startButton;

    public UnityEvent StartOrContinue;
    public UnityEvent StartChapter;

    /// <summary>
    /// Only STORY and DARKWORLD are handled; in any other mode neither the button nor the selection
    /// changes.
    /// </summary>
    public void SetContinueButton()
    {
        if(GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            if(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetSelectedChapter()].hasContinue)
            {
                continueButton.SetActive(true);
                StartCoroutine(SetButtonEndOfFrame(continueButton));
            }
            else
            {
                continueButton.SetActive(false);
                StartCoroutine(SetButtonEndOfFrame(startButton));
            }
        }
        else if(GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            if(PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetSelectedChapter()].hasContinue)
            {
                continueButton.SetActive(true);
                StartCoroutine(SetButtonEndOfFrame(continueButton));
            }
            else
            {
                continueButton.SetActive(false);
                StartCoroutine(SetButtonEndOfFrame(startButton));
            }
        }
        

    }

    /// <summary>
    /// Clears the selection now and sets it after the end of the frame, once the SetActive change
    /// above has been applied.
    /// </summary>
    IEnumerator SetButtonEndOfFrame(GameObject button)
    {
        
        
        eventSystem.SetSelectedGameObject(null);
        
        yield return new WaitForEndOfFrame();
        
        eventSystem.SetSelectedGameObject(button);
        
    }

    

    public void CheckButtonPress()
    {
        // Here any mode other than DARKWORLD reads chapterDatas, which differs from
        // SetContinueButton.
        if((GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD) ? PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas : PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas)[GameManager.Instance.GetSelectedChapter()].hasContinue)
        {
            StartOrContinue.Invoke();
        }
        else
        {
            StartChapter.Invoke();
        }
    }
}
