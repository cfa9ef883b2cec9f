/*
 * Plays the final ending scene. Two real-time seconds after Start, it runs a camera cinematic over
 * each dialog's target and steps through the dialog list. A dialog either waits for UISubmit,
 * enabled after its kid animation or after 0.6 s, or advances by itself when its animation ends.
 * After the last dialog it hides the bubbles, shows the end text and then the stats screen.
 * dialogIndex is shared by Update, PlayNextDialog and the auto-advance coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using FMODUnity;
public class EndingAnimationSequence : MonoBehaviour
{
    [SerializeField] private SkeletonAnimation kidSkeletonAnimation;
    [SerializeField] private StudioEventEmitter sleepAudioEventEmitter;
    [SerializeField] private List<IntroDialogComponent> dialogs;

    private ProCamera2DCinematics cinematics;
    /// <summary>
    /// Set only by WaitToActivateButtonPress, and cleared by PlayNextDialog, so presses during an
    /// animation do nothing.
    /// </summary>
    private bool waitButtonPress = false;
    private int dialogIndex = 0;

    void Start()
    {
        cinematics = ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
        StartCoroutine(WaitAndStartSequence());
    }

    void Update()
    {
        if(waitButtonPress && InputController.Instance.GetPlayerInput().GetButtonDown("UISubmit"))
        {
            // The index is raised before the bounds check: with 5 dialogs, a press on index 4
            // makes it 5 and ends the sequence.
            dialogIndex++;
            if(dialogs.Count > dialogIndex)
            {
                PlayNextDialog();
            }
            else
            {
                waitButtonPress = false;
                StartCoroutine(FadeOutAndShowStatsMenu());
            }
        }
    }

    private IEnumerator WaitToActivateButtonPress(float duration)
    {
        yield return new WaitForSeconds(duration);
        waitButtonPress = true;
    }

    /// <summary>
    /// In scaled time, the end text appears 1 s after the bubbles hide and stays for 5 s. The
    /// transition out then takes 1 s before the stats screen shows.
    /// </summary>
    private IEnumerator FadeOutAndShowStatsMenu()
    {
        ScreenEffectController.Instance.SetDefaultTransitions();

        EndingCanvasUI.Instance.ActivateMomBubble(false);
        EndingCanvasUI.Instance.ActivateKidBubble(false);
        cinematics.Stop();

        yield return new WaitForSeconds(1.0f);

        EndingCanvasUI.Instance.ShowTheEnd(true);

        yield return new WaitForSeconds(5.0f);

        ProCamera2DTransitionsFX.Instance.TransitionExit();

        yield return new WaitForSeconds(1.0f);

        EndingCanvasUI.Instance.ShowTheEnd(false);

        ProCamera2DTransitionsFX.Instance.TransitionEnter();

        EndingCanvasUI.Instance.ShowEndingStatsScreen(true);
        sleepAudioEventEmitter.Stop();
    }

    private IEnumerator WaitAndStartSequence()
    {
        // A real-time wait, so a zero time scale does not hold up the start.
        yield return new WaitForSecondsRealtime(2.0f);
        StartSequence();
    }

    public void StartSequence()
    {
        InputController.Instance.EnableMenuControllerMaps();
        AddCinematicTargets();
        cinematics.UseLetterbox = false;
        cinematics.Play();
        PlayNextDialog();

        // dialogIndex is still 0 here, so only the first dialog's screenShake flag is read.
        if(dialogs[dialogIndex].screenShake)
        {
            ProCamera2DShake.Instance.Shake("LargeExplosion");
        }
    }

    private void PlayNextDialog()
    {
        waitButtonPress = false;
        if (dialogs[dialogIndex].kidAnimationName != "")
        {
            // The loop flag equals waitForButtonPress: waiting dialogs loop their animation, and
            // auto-advancing ones play it once.
            kidSkeletonAnimation.AnimationState.SetAnimation(0, dialogs[dialogIndex].kidAnimationName, dialogs[dialogIndex].waitForButtonPress);
            if (dialogs[dialogIndex].waitForButtonPress)
            {
                // Input is enabled after one full play of the animation, using its duration in
                // seconds.
                StartCoroutine(WaitToActivateButtonPress(kidSkeletonAnimation.AnimationState.GetCurrent(0).Animation.Duration));
            }
            else
            {
                // The coroutine raises dialogIndex and calls this method again, so auto-advancing
                // dialogs chain without input.
                StartCoroutine(WaitForAnimationToFinishAndPlayNextDialog());
            }
        }
        else if(dialogs[dialogIndex].waitForButtonPress)
        {
            StartCoroutine(WaitToActivateButtonPress(0.6f));
        }

        PopUpHandler.Instance.PlayNextSound();
        EndingCanvasUI.Instance.ShowDialog(dialogs[dialogIndex]);

        // These bubble animations are tied to fixed list positions 1, 3 and 4.
        if(dialogIndex == 1) //Kid talk animation
        {
            EndingCanvasUI.Instance.SetKidAnimation("Kid_1_calm");
        }
        else if(dialogIndex == 3) //Kid sleepy animation
        {
            EndingCanvasUI.Instance.SetKidAnimation("Kid_12_Sleepy");
        }
        else if(dialogIndex == 4) //Kid sleep animation
        {
            EndingCanvasUI.Instance.SetKidAnimation("Kid_13_Sleep");
            // Keeps playing until FadeOutAndShowStatsMenu stops it.
            sleepAudioEventEmitter.Play();
        }
    }

    private IEnumerator WaitForAnimationToFinishAndPlayNextDialog()
    {
        yield return new WaitForSeconds(kidSkeletonAnimation.AnimationState.GetCurrent(0).Animation.Duration);
        dialogIndex++;
        PlayNextDialog();
    }

    private void AddCinematicTargets()
    {
        for (int i = 0; i < dialogs.Count; i++)
        {   
            cinematics.CinematicTargets.Add(dialogs[i].cinematicTarget);
        }
    }
}
