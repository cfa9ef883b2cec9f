/*
 * On press, a save marked newGame sets STORY mode and invokes StartGame; any other save invokes
 * OpenChapterSelect.
 */
using UnityEngine;
using UnityEngine.Events;

public class StartGameButton : MonoBehaviour
{
    public UnityEvent StartGame;
    public UnityEvent OpenChapterSelect;

    public void ButtonPressed()
    {
        if(PlayerDataHandler.Instance.GetCurrentSaveFile().newGame)
        {
            GameManager.Instance.SetGameMode(GameManager.GameMode.STORY);
            StartGame.Invoke();
        }
        else
        {
            OpenChapterSelect.Invoke();
        }
    }
}
