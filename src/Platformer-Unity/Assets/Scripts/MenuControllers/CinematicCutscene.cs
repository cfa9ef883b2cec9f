/*
 * Plays a menu cutscene through ProCamera2D's cinematics component. StartCinematic loads the
 * serialized targets and plays them, then the player steps through them with UISubmit. Pressing
 * past the last target calls StartGame, which runs an exit transition and, after a delay, restores
 * camera settings and starts the selected chapter. WaitAndEnableButtons clears cinematicRunning
 * for each ease-in, so input is ignored while the camera moves. StartCinematic must run first
 * because it fetches the cinematics component that Update uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CinematicCutscene : MonoBehaviour
{
    [SerializeField]
    CinematicTarget[] cinematicTargets;

    SpriteRenderer spriteRenderer;

    ProCamera2DCinematics cinematics;

    /// <summary>
    /// Index of the target the camera is on. It starts at 1 because the cinematic moves from target
    /// 0 to target 1 by itself.
    /// </summary>
    int currentTarget;

    bool cinematicRunning = false;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (cinematicRunning)
        {
            if (Player.Instance.playerInput.GetButtonDown("UISubmit"))
            {
                // With four targets, presses advance to index 2 and then 3. The next press, at
                // index 3, calls StartGame.
                if (currentTarget < cinematicTargets.Length - 1)
                {
                    cinematics.GoToNextTarget();
                    currentTarget++;
                    // Input stays blocked for the ease-in of the target being entered.
                    StartCoroutine(WaitAndEnableButtons(cinematicTargets[currentTarget].EaseInDuration));
                }
                else
                {
                    StartGame();
                }
            }
        }
    }

    public void StartGame()
    {
        cinematicRunning = false;
        ProCamera2DTransitionsFX.Instance.TransitionExit();
        // Camera reset and chapter start wait 0.5 s after TransitionExit begins.
        StartCoroutine(WaitToEnableNumericBoundaries(0.5f));
    }

    IEnumerator WaitToEnableNumericBoundaries(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        cinematics.CinematicTargets.Clear();
        cinematics.Stop();
        cinematics.UseNumericBoundaries = true;
        cinematics.UseLetterbox = true;
        ProCamera2DTransitionsFX.Instance.TransitionEnter();
        // Snaps the camera to the parent's position before the chapter starts.
        ProCamera2D.Instance.MoveCameraInstantlyToPosition(transform.parent.position);
        spriteRenderer.enabled = false;
        GameManager.Instance.StartSelectedChapter();
    }

    public void StartCinematic()
    {
        GameManager.Instance.SetGameState(GameManager.GameState.CINEMATIC);
        cinematics = ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
        cinematics.CinematicTargets.Clear();
        cinematics.UseNumericBoundaries = false;
        cinematics.UseLetterbox = false;
        spriteRenderer.enabled = true;

        currentTarget = 1;
        ProCamera2D.Instance.enabled = true;
        for (int i = 0; i < cinematicTargets.Length; i++)
        {
            cinematics.CinematicTargets.Add(cinematicTargets[i]);
        }
        // The first input is allowed after target 0's hold plus target 1's ease-in, so the array
        // needs at least two targets.
        StartCoroutine(WaitAndEnableButtons(cinematicTargets[0].HoldDuration + cinematicTargets[1].EaseInDuration));
        cinematics.Play();
    }

    IEnumerator WaitAndEnableButtons(float waitTime)
    {
        cinematicRunning = false;
        yield return new WaitForSeconds(waitTime);
        cinematicRunning = true;
    }
}
