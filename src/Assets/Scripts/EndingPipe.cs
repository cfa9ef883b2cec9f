/*
 * Ends the final chapter. When the player enters the trigger, it moves the player to the ending
 * start, saves stats, hides the game UI and fires the chapter achievement. After a delay it plays
 * the pipe animation and the bubble dialog, passing itself as the IDialog. StopDialog switches to
 * the END state, fades to white, swaps the music for the intro ambience and starts the game ending
 * 5 seconds later.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndingPipe : MonoBehaviour, IDialog
{
    [SerializeField] private Transform startPosition;
    [SerializeField] private List<DialogComponent> dialogs;
    [SerializeField] private Animator endingPipeAnimator;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            Player.Instance.StartEnding(startPosition.position);
            StartCoroutine(WaitAndStartDialog(1.5f));
            SaveStats();
        }
    }

    private void SaveStats()
    {
        GameManager.Instance.SaveCollectibles();

        // Clears the continue flag for the current chapter in the story save data, then hands the
        // chapter's stats to SetNewChapterStats.
        PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].hasContinue = false;
        PlayerStatsHandler.Instance.SetNewChapterStats(GameManager.Instance.GetCurrentChapterIndex());
        UIHandler.Instance.HideGameUI();
        GamePlatformHandler.Instance.TriggerAchievement("ACH_COMPLETE_CHAPTER7");
    }

    private IEnumerator WaitAndStartDialog(float waitTime)
    {
        // With the 1.5 s passed in, the pipe animation starts at 1 s and the dialog starts 0.5 s
        // after that.
        yield return new WaitForSeconds(waitTime - 0.5f);

        endingPipeAnimator.SetTrigger("Move");

        yield return new WaitForSeconds(0.5f);

        PopUpHandler.Instance.PlayBubbleText(dialogs, false, this);
        // Zeroes the player's velocity once the dialog begins.
        Player.Instance.SetVelocity(Vector2.zero);
    }

    public void StopDialog()
    {
        GameManager.Instance.SetGameState(GameManager.GameState.END);

        ScreenEffectController.Instance.TransitionToWhite(3, 0.5f);
        MusicHandler.Instance.SetChapterSongParameter(GameManager.Instance.GetCurrentChapterIndex(), "ending", 0);
        MusicHandler.Instance.StopChapterAmbience();
        MusicHandler.Instance.PlayIntroAmbient();
        MusicHandler.Instance.SetIntroAmbientParameter(2);
        StartCoroutine(WaitAndStartEnding(5f));
    }

    private IEnumerator WaitAndStartEnding(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        GameManager.Instance.StartGameEnding();
    }
}
