/*
 * Runs the intro cutscene with the washing machine when a Kid-tagged collider enters the trigger.
 * It steps through a list of IntroDialogComponent steps, each setting the kid's animation and mood
 * bubble, washer animations and sounds, the next camera target and the dialog text. A step either
 * advances by itself after the kid animation's duration or waits for UISubmit, and button-smash
 * steps need ten presses. The PlayNextDialog coroutine and Update share sequenceIndex and
 * waitButtonPress to pass control between them. It ends either by fading out into the intro video
 * and name input from the final button press, or by putting the kid on the washer when the last
 * step advances by itself.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Spine.Unity;
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;



public class WasherAnimationSequence : MonoBehaviour
{
   [SerializeField]
    private Kid kid;
    [SerializeField]
    private Vector2 kidPosition;
    [SerializeField]
    private SkeletonAnimation kidSkeletonAnimation;
    [SerializeField]
    private SkeletonAnimation washerSkeletonAnimation;
    [SerializeField]
    private Localize kidTextBubble;
    [SerializeField]
    private GameObject kidDialog;
    [SerializeField]
    private SkeletonGraphic kidBubbleAnimation;
    [SerializeField]
    private GameObject kidNextButton;
    [SerializeField]
    private Transform buttonTransform;
    [SerializeField]
    private Animator buttonSmashAnimator;
    [SerializeField]
    private GameObject sockmanScreen;
    [SerializeField]
    private List<IntroDialogComponent> sequences;
    [SerializeField]
    private AnimationReferenceAsset pullingSockAnimation;
    [Header("Audio")]
    [SerializeField]
    private StudioEventEmitter washerWakeEvent;
    [SerializeField]
    private StudioEventEmitter lightShootEvent;
    [SerializeField]
    private StudioEventEmitter washerFallEvent;
    [SerializeField]
    private StudioEventEmitter sockEatingEvent;
    [SerializeField]
    private StudioEventEmitter buttonSmashEvent;
    [SerializeField]
    private StudioEventEmitter smashBuildUpEvent;
    [SerializeField]
    private StudioEventEmitter washerBouncing;
    [SerializeField]
    private StudioEventEmitter kidFallEvent;
    [SerializeField]
    private StudioEventEmitter kidScreamEvent;

    /// <summary>
    /// Becomes true only at the end of WaitToActivateButtonPress, and is cleared again when each
    /// new step starts.
    /// </summary>
    private bool waitButtonPress;
    /// <summary>
    /// Index of the current step in sequences; SetNextWasherAnimation also uses it to pick washer
    /// animations.
    /// </summary>
    private int sequenceIndex = 0;
    /// <summary>
    /// Presses counted in the current smash step, reset to zero by PlayNextDialog.
    /// </summary>
    private int buttonSmashCount;
    private ProCamera2DCinematics cinematics;
    // Start is called before the first frame update
    void Start()
    {
        // StartSequence and FadeOutAndStartGame use this, so the trigger must not fire before
        // Start has run.
        cinematics = ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
        
    }

    // Update is called once per frame
    void Update()
    {
        if (waitButtonPress && InputController.Instance.GetPlayerInput().GetButtonDown("UISubmit"))
        {
            // Each press scales the button by 1.1 and feeds the press count to both sound events,
            // so after three presses the button is about 1.331 times its earlier scale.
            if (sequences[sequenceIndex].buttonSmash)
            {
                buttonSmashCount++;
                buttonSmashAnimator.SetTrigger("Smash");
                Vector3 endScale = buttonTransform.localScale * 1.1f;
                buttonTransform.localScale = endScale;
                smashBuildUpEvent.SetParameter("ButtonSmashParameter", buttonSmashCount);
                buttonSmashEvent.SetParameter("ButtonSmashParameter", buttonSmashCount);
                buttonSmashEvent.Play();
                // The tenth press stops the build-up sound and moves to the next step.
                if (buttonSmashCount >= 10)
                {
                    smashBuildUpEvent.Stop();
                    sequenceIndex++;
                    StartCoroutine(PlayNextDialog());
                }
                else
                {
                    // Between presses the pull animation replays once, then the looping pull is
                    // queued to start after that animation's duration.
                    kidSkeletonAnimation.AnimationState.SetAnimation(0, pullingSockAnimation.Animation, false);
                    kidSkeletonAnimation.AnimationState.AddAnimation(0, "Kid_Story_Pullingsock", true, pullingSockAnimation.Animation.Duration);
                }
            }
            else
            {
                // On a normal step a press advances; past the last step the dialog closes, the
                // bouncing sound stops and the fade-out begins.
                sequenceIndex++;
                if (sequences.Count > sequenceIndex)
                {
                    PopUpHandler.Instance.PlayNextSound();
                    StartCoroutine(PlayNextDialog());
                }
                else
                {
                    PopUpHandler.Instance.PlayCloseSound();
                    waitButtonPress = false;
                    kidDialog.SetActive(false);
                    washerBouncing.Stop();
                    StartCoroutine(FadeOutAndStartGame());
                }
            }
        }
    }

    /// <summary>
    /// Input stays ignored for 0.6 s after a step starts waiting, then the next button appears and
    /// presses count.
    /// </summary>
    IEnumerator WaitToActivateButtonPress() 
    {
        kidNextButton.SetActive(false);
        yield return new WaitForSeconds(0.6f); 
        kidNextButton.SetActive(true);
        waitButtonPress = true;

    }

    /// <summary>
    /// Fades out for 2 s, fades back in, starts intro video 0, opens name entry, stops the
    /// cinematic and intro music, and marks chapter 0 unlocked and the save as no longer new.
    /// </summary>
    IEnumerator FadeOutAndStartGame() 
    {
        ProCamera2DTransitionsFX.Instance.TransitionExit();
        yield return new WaitForSeconds(2f);
        ProCamera2DTransitionsFX.Instance.TransitionEnter();
        VideoPlayerHandler.Instance.PlayIntroVideo(0);
        UIHandler.Instance.OpenPlayerNameInput();
        cinematics.Stop();
        MusicHandler.Instance.StopIntroMachineSong();
        PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[0].chapterUnlocked = true;
        PlayerDataHandler.Instance.GetCurrentSaveFile().newGame = false;
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Only steps 0, 4, 6, 7 and 10 change the washer animation or its sounds; any other index
    /// leaves them as they are.
    /// </summary>
    void SetNextWasherAnimation() 
    {
        if (sequenceIndex == 0)
        {
            washerSkeletonAnimation.AnimationState.SetAnimation(0, "WM_IdlToAction", false);
            // Queued with no delay, the looping action starts as soon as the wake-up animation
            // ends.
            washerSkeletonAnimation.AnimationState.AddAnimation(0, "WM_Action", true, 0);
            washerWakeEvent.Play();
            lightShootEvent.Play();
            kidFallEvent.Play();
        }
        else if (sequenceIndex == 4) 
        {
            washerSkeletonAnimation.AnimationState.SetAnimation(0, "WM_ActionToCursedIdl", false);
            washerSkeletonAnimation.AnimationState.AddAnimation(0, "WM_Cursed_Idl", true, 0);
            lightShootEvent.Stop();
            washerFallEvent.Play();
        }
        else if (sequenceIndex == 6)
        {
            washerSkeletonAnimation.AnimationState.SetAnimation(0, "WM_Sock1", true);
            smashBuildUpEvent.Play();
        }
        else if (sequenceIndex == 7)
        {
            
            washerSkeletonAnimation.AnimationState.SetAnimation(0, "WM_Sock_2", false);
            washerSkeletonAnimation.AnimationState.AddAnimation(0, "WM_Sock_Eat", false, 0);
            washerSkeletonAnimation.AnimationState.AddAnimation(0, "WM_Cursed_Idl_2", true, 0);
            sockEatingEvent.Play();
            washerBouncing.Play();
            kidFallEvent.Play();
        }
        else if (sequenceIndex == 10) 
        {
            kidScreamEvent.Play();
        }
    }

    /// <summary>
    /// Adds every step's camera target before Play so that each GoToNextTarget call moves one
    /// target along, then places the kid, takes control away from them and starts step 0.
    /// </summary>
    public void StartSequence()
    {
        AddCinematicTargets();
        cinematics.UseLetterbox = false;
        cinematics.Play();
        kid.SetInControl(false);
        GameManager.Instance.SetGameState(GameManager.GameState.CINEMATIC);
        StartCoroutine(PlayNextDialog());
        if(sequences[sequenceIndex].screenShake)
        {
            ProCamera2DShake.Instance.Shake("LargeExplosion");
        }
        // The kid is moved to kidPosition and faced toward direction 1 for the scene.
        Kid.Instance.transform.position = kidPosition;
        Kid.Instance.SetFaceDir(1);
        MusicHandler.Instance.PlayIntroMachineSong();
        PopUpHandler.Instance.PlayOpenSound();
        
    }

    /// <summary>
    /// Sets up the current step; a step marked waitForButtonPress hands off to Update, and any
    /// other step advances after the kid animation and starts this coroutine again.
    /// </summary>
    IEnumerator PlayNextDialog()
    {
        waitButtonPress = false;
        buttonSmashCount = 0;
        buttonSmashAnimator.gameObject.SetActive(false) ;
        // The kid animation loops only on steps that wait for a press, since other steps wait out
        // its duration.
        kidSkeletonAnimation.AnimationState.SetAnimation(0, sequences[sequenceIndex].kidAnimationName, sequences[sequenceIndex].waitForButtonPress);
        SetKidMood();
        SetNextWasherAnimation();
        if(sequences[sequenceIndex].screenShake)
        {
            ProCamera2DShake.Instance.Shake("LargeExplosion");
        }
        cinematics.GoToNextTarget();
        // A text key of "-" means no speech bubble, and on a waiting step it shows the smash
        // button instead.
        if (sequences[sequenceIndex].textKey == "-")
        {
            kidDialog.SetActive(false);
            if (sequences[sequenceIndex].waitForButtonPress)
            {
                buttonSmashAnimator.gameObject.SetActive(true);
            }
        }
        else 
        {
      
            kidDialog.SetActive(true);
            kidTextBubble.SetTerm(sequences[sequenceIndex].textKey);
            
        }
        if(!sequences[sequenceIndex].waitForButtonPress)
        {
            // GetCurrent(0) is the animation just set for this step, so an automatic step lasts
            // exactly that long.
            yield return new WaitForSeconds(kidSkeletonAnimation.AnimationState.GetCurrent(0).Animation.Duration);
        }
        if (sequences[sequenceIndex].waitForButtonPress)
        {
            StartCoroutine(WaitToActivateButtonPress());
        }
        else
        {
            sequenceIndex++;
            if (sequences.Count > sequenceIndex)
            {
                StartCoroutine(PlayNextDialog());
            }
            else
            {
                // When the last step advances by itself the kid is put on the washer, with no
                // fade-out.
                Kid.Instance.SetOnWasher(true);
            }
        }
    }

    void SetKidMood() 
    {
        kidBubbleAnimation.AnimationState.SetAnimation(0, GetMoodAnimation(sequences[sequenceIndex].mood), true);
    }

    /// <summary>
    /// Maps each mood to a bubble animation name; any mood not listed falls back to the calm one.
    /// </summary>
    string GetMoodAnimation(IntroDialogComponent.Mood mood) 
    {
        switch (mood)
        {
            case IntroDialogComponent.Mood.CALM:
                return "Kid_1_calm";
            case IntroDialogComponent.Mood.COOL:
                return "Kid_2_cool";
            case IntroDialogComponent.Mood.FRUSTRATED:
                return "Kid_3_frustrated";
            case IntroDialogComponent.Mood.HAPPY:
                return "Kid_7_happy1";
            case IntroDialogComponent.Mood.HAPPY2:
                return "Kid_8_happy2";
            case IntroDialogComponent.Mood.LAUGH:
                return "Kid_9_laugh1";
            case IntroDialogComponent.Mood.LAUGH2:
                return "Kid_10_laugh2";
            case IntroDialogComponent.Mood.LAUGH3:
                return "Kid_11_laugh3";
            default:
                return "Kid_1_calm";
        }
    }

    void AddCinematicTargets() 
    {
        for (int i = 0; i < sequences.Count; i++) 
        {
            cinematics.CinematicTargets.Add(sequences[i].cinematicTarget); 
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Kid")) 
        {
            StartSequence();
        }
    }
}
