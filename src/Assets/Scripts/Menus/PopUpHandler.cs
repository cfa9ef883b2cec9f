/*
 * Runs the in-game speech bubbles and the sock-pickup popup, optionally with a camera cinematic.
 * PlayBubbleText or PlaySockPopup sets the shared state: the dialog list, index, active popup
 * object and cinematic flag. Update then moves through the lines, either by player input once a
 * one-second input lock ends or automatically after a line's hold duration. MoveToNextDialog shows
 * the next line and, in cinematics, moves the camera to the matching target. Past the last line,
 * StopPopUp hides the popup, stops the cinematic and, after a short delay, returns to game mode
 * and notifies the sock or text trigger.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Spine.Unity;

using Com.LuisPedroFonseca.ProCamera2D;

public class PopUpHandler : MonoBehaviour {

    public static PopUpHandler Instance;

    [SerializeField]
    private GameObject[] popups;

    [SerializeField]
    private GameObject kidBubbleObject;

    [SerializeField]
    private GameObject kidNextButton;

    [SerializeField]
    private TextMeshProUGUI kidbubbleText;

    [SerializeField]
    private SkeletonGraphic kidAnimation;

    [SerializeField]
    private GameObject sockmanBubbleObject;

    [SerializeField]
    private GameObject sockmanNextButton;

    [SerializeField]
    private TextMeshProUGUI sockmanbubbleText;

    [SerializeField]
    private SkeletonGraphic sockmanAnimation;

    [Header("Audio")]
    [FMODUnity.EventRef]
    public string openSoundEvent;
    [FMODUnity.EventRef]
    public string nextSoundEvent;
    [FMODUnity.EventRef]
    public string closeSoundEvent;
    [FMODUnity.EventRef]
    public string kidLaughSoundEvent;
    [FMODUnity.EventRef]
    public string kidFrustratedSoundEvent;

    private bool popupActive;

    private ProCamera2DCinematics cinematics;

    private GameObject currentPopUp;

    private List<DialogComponent> currentDialogs;

    private int currentDialogIndex;

    private IDialog currentTextTrigger;

    private Sock collectedSock;

    private bool isCinematic;

    private bool timedDialog;

    private float tempTime;

    private bool canTakeInput;

    private bool onPause;

    private SkeletonChangeSkin playerChangeSkin;

    /// <summary>
    /// Mood sounds are skipped when the previous line already played the same kind, so a run of
    /// frustrated or laughing lines plays the sound only once.
    /// </summary>
    private int lastKidAudio; // 0 none, 1 laugh, 2 frustrated

    void Awake() {
        // Only the first instance claims Instance; later ones are not destroyed here.
        if (Instance == null) {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start() {

        // Needs ProCamera2D and the Player to exist before this Start runs.
        cinematics = ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
        currentDialogs = new List<DialogComponent>();
        playerChangeSkin = Player.Instance.GetComponentInChildren<SkeletonChangeSkin>();
    }

    // Update is called once per frame
    void Update() {

        if (popupActive) { //Popup is active

            if (timedDialog) {
                // The hold time builds up frame by frame; once it exceeds the line's HoldDuration,
                // for example 2 seconds, the timer resets and the next line shows without input.
                if (currentDialogs[currentDialogIndex].cinematicTarget.HoldDuration < tempTime) {
                    tempTime = 0;
                    timedDialog = false;
                    MoveToNextDialog();
                } else {
                    tempTime += Time.deltaTime;
                }

            } else {
                // Either button advances, but presses are ignored while the input lock from
                // WaitBeforeTakingInput is active. For the sock popup the list is empty, so the
                // first press ends it.
                if (InputController.Instance.GetPlayerInput().GetButtonDown("UISubmit") || InputController.Instance.GetPlayerInput().GetButtonDown("Jump")) {
                    if (canTakeInput) {
                        MoveToNextDialog();
                    }
                }
            }
        }
    }

    public void PlayNextSound() {
        AudioUtils.Play(nextSoundEvent, transform.position);
    }

    public void PlayCloseSound() {
        AudioUtils.Play(closeSoundEvent, transform.position);
    }

    public void PlayOpenSound() {
        AudioUtils.Play(openSoundEvent, transform.position);
    }

    private void MoveToNextDialog() {

        
            // Advances only if another line exists, e.g. index 1 in a 3-line list moves to 2;
            // otherwise the popup closes.
            if (currentDialogs.Count > currentDialogIndex + 1) {
                currentDialogIndex++;
                ShowDialog(currentDialogs[currentDialogIndex]);
                PlayNextSound();

                if (isCinematic) {
                    // Camera targets were added one per dialog in the same order, so stepping both
                    // together keeps the camera on the current speaker.
                    cinematics.GoToNextTarget();
                }

            } else {

                StopPopUp();
            }
        

    }

    /// <summary>
    /// Runs after StopPopUp has already cleared currentTextTrigger, so the trigger is only called
    /// here if a new popup set one during the wait.
    /// </summary>
    IEnumerator WaitAndContinueGame(float waitTime) {
        yield return new WaitForSeconds(waitTime);

        GameManager.Instance.SwitchToGameMode();

        if(collectedSock != null) {
            collectedSock.PopUpStopped();
        }

        collectedSock = null;

        if (currentTextTrigger != null) {
            currentTextTrigger.StopDialog();
        }
    }

    /// <summary>
    /// Only hides or reshows the popup object; dialog index and timers are kept, so ContinuePopUp
    /// resumes the same line.
    /// </summary>
    public void PausePopUp() {
        if (popupActive) {
            currentPopUp.SetActive(false);
        }
    }

    public void ContinuePopUp() {
        if (popupActive) {
            currentPopUp.SetActive(true);
        }
    }

    public void StopPopUp() {

        // Does nothing when no popup is active, so repeated calls are harmless.
        if (popupActive) {
            currentDialogIndex = 0;
            // currentDialogs holds the list passed to PlayBubbleText, not a copy, so this also
            // empties that list.
            currentDialogs.Clear();

            popupActive = false;

            timedDialog = false;
            tempTime = 0;

            currentPopUp.SetActive(false);

            if (currentTextTrigger != null) {
                currentTextTrigger.StopDialog();
            }

            MenuController.Instance.ShowPosterCamera(false);

            PlayCloseSound();

            // Targets are cleared so the next cinematic does not replay these; game mode is
            // restored only after the 0.2 second delay.
            if (isCinematic) {
                cinematics.Stop();
                cinematics.CinematicTargets.Clear();
                StartCoroutine(WaitAndContinueGame(0.2f));
            }

            isCinematic = false;
            currentTextTrigger = null;

            

        }

    }

    public int CurrentTextIndex() {
        return currentDialogIndex;
    }

    /// <summary>
    /// popupActive is set at once, but the popup object appears 0.25 seconds later, while the
    /// camera moves to the player without a letterbox.
    /// </summary>
    public void PlaySockPopup(Transform transform, Sock sock) {

        isCinematic = true;

        timedDialog = false;

        popupActive = true;
        canTakeInput = true;
        collectedSock = sock;

        StartCoroutine(WaitAndShowSockPopup(0.25f));

        cinematics.UseLetterbox = false;
        cinematics.AddCinematicTarget(Player.Instance.transform, 0.25f, -1f, 3f, EaseType.EaseOut);
        cinematics.Play();

        PlayOpenSound();

        StartCoroutine(WaitBeforeTakingInput(1f));
    }

    IEnumerator WaitAndShowSockPopup(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        popups[0].SetActive(true);
        currentPopUp = popups[0];
        MenuController.Instance.ShowPosterCamera(true);
    }

    /// <summary>
    /// Shows one speaker's bubble and hides the other, so only one bubble is visible at a time;
    /// currentPopUp follows the shown bubble so pause and stop act on it.
    /// </summary>
    private void ShowDialog(DialogComponent dialog) {

        if (dialog.sockmanComment) {
            currentPopUp = sockmanBubbleObject;

            kidBubbleObject.SetActive(false);
            sockmanBubbleObject.SetActive(true);

            SetSockmanAnimation((int)dialog.mood);

            

            if (dialog.hasSocksCount) {
                // TextMeshPro's SetText with a number formats it into the text's placeholder, here
                // the number of socks collected.
                sockmanbubbleText.SetText(dialog.textKey, PlayerDataHandler.Instance.GetSocksCollected());
            } else {
                sockmanbubbleText.SetText(dialog.textKey);
            }
        } else {
            currentPopUp = kidBubbleObject;

            sockmanBubbleObject.SetActive(false);
            kidBubbleObject.SetActive(true);

            SetKidAnimation((int)dialog.mood);

            if (dialog.hasSocksCount) {
                kidbubbleText.SetText(dialog.textKey, PlayerDataHandler.Instance.GetSocksCollected());
            } else {
                kidbubbleText.SetText(dialog.textKey);
            }
        }

        // Lines with a positive hold duration advance on their own, so the next buttons are hidden
        // for them.
        if(dialog.cinematicTarget.HoldDuration > 0) {
            timedDialog = true;

            kidNextButton.SetActive(false);
            sockmanNextButton.SetActive(false);
        } else {
            timedDialog = false;

            kidNextButton.SetActive(true);
            sockmanNextButton.SetActive(true);
        }

    }

    /// <summary>
    /// Maps mood indexes 0 to 10 to kid animations, looped on track 0; the frustrated moods (2 to
    /// 5) share one animation and sound, and moods 8 to 10 play the laugh sound.
    /// </summary>
    private void SetKidAnimation(int animationIndex) {

        string animation = "";

        if(animationIndex == 0) { //Annoyed
            animation = "Kid_1_calm";
            // Calm, cool and the first two happy moods reset the sound memory, so a later
            // frustrated or laughing line plays its sound again.
            lastKidAudio = 0;
        }else if (animationIndex == 1) { //Confident
            animation = "Kid_2_cool";
            lastKidAudio = 0;
        } else if (animationIndex == 2) { //Angry1
            animation = "Kid_3_frustrated";

            if (lastKidAudio != 2) {
                AudioUtils.Play(kidFrustratedSoundEvent, transform.position);
            }

            lastKidAudio = 2;
        } else if (animationIndex == 3) { //Angry2
            animation = "Kid_3_frustrated";

            if (lastKidAudio != 2) {
                AudioUtils.Play(kidFrustratedSoundEvent, transform.position);
            }

            lastKidAudio = 2;
        } else if (animationIndex == 4) { //Angry3
            animation = "Kid_3_frustrated";

            if (lastKidAudio != 2) {
                AudioUtils.Play(kidFrustratedSoundEvent, transform.position);
            }

            lastKidAudio = 2;
        } else if (animationIndex == 5) { //Angry4
            animation = "Kid_3_frustrated";

            if (lastKidAudio != 2) {
                AudioUtils.Play(kidFrustratedSoundEvent, transform.position);
            }

            lastKidAudio = 2;
        } else if (animationIndex == 6) { //Happy1
            animation = "Kid_7_happy1";
            lastKidAudio = 0;
        } else if (animationIndex == 7) { //Happy2
            animation = "Kid_8_happy2";
            lastKidAudio = 0;
        } else if (animationIndex == 8) { //Happy3
            animation = "Kid_9_laugh1";

            if (lastKidAudio != 1) {
                AudioUtils.Play(kidLaughSoundEvent, transform.position);
            }

            lastKidAudio = 1;
        } else if (animationIndex == 9) { //Happy4
            animation = "Kid_10_laugh2";

            if (lastKidAudio != 1) {
                AudioUtils.Play(kidLaughSoundEvent, transform.position);
            }

            lastKidAudio = 1;
        } else if (animationIndex == 10) { //Happy5
            animation = "Kid_11_laugh3";

            if (lastKidAudio != 1) {
                AudioUtils.Play(kidLaughSoundEvent, transform.position);
            }

            lastKidAudio = 1;
        }

        kidAnimation.AnimationState.SetAnimation(0, animation, true);
    }

    /// <summary>
    /// Moods reduce to three sockman animations: 0 and 1 use one, 2 to 5 another and 6 to 10 the
    /// third.
    /// </summary>
    private void SetSockmanAnimation(int animationIndex) {

        string animation = "";

        if (animationIndex == 0) { //Annoyed
            animation = "sockman_ui_3";
        } else if (animationIndex == 1) { //Confident
            animation = "sockman_ui_3";
        } else if (animationIndex == 2) { //Angry1
            animation = "sockman_ui_2";

           
        } else if (animationIndex == 3) { //Angry2
            animation = "sockman_ui_2";

           
        } else if (animationIndex == 4) { //Angry3
            animation = "sockman_ui_2";

            
        } else if (animationIndex == 5) { //Angry4
            animation = "sockman_ui_2";

            
        } else if (animationIndex == 6) { //Happy1
            animation = "sockman_ui_1";
        } else if (animationIndex == 7) { //Happy2
            animation = "sockman_ui_1";
        } else if (animationIndex == 8) { //Happy3
            animation = "sockman_ui_1";

            
        } else if (animationIndex == 9) { //Happy4
            animation = "sockman_ui_1";

            
        } else if (animationIndex == 10) { //Happy5
            animation = "sockman_ui_1";

            
        }

        SetSockmanSkin();
        sockmanAnimation.AnimationState.SetAnimation(0, animation, true);
    }

    /// <summary>
    /// Gives the sockman the skin matching the player's skin index, e.g. index 3 selects
    /// "sockman_ui_skin3"; the slot reset and LateUpdate apply it at once.
    /// </summary>
    private void SetSockmanSkin() {

        if (playerChangeSkin == null) {
            playerChangeSkin = Player.Instance.GetComponentInChildren<SkeletonChangeSkin>();
        }

        sockmanAnimation.Skeleton.SetSkin("sockman_ui_skin" + playerChangeSkin.GetCurrentSkinIndex());
        sockmanAnimation.Skeleton.SetSlotsToSetupPose();
        sockmanAnimation.LateUpdate();
    }

    /// <summary>
    /// An empty dialog list is ignored and nothing opens.
    /// </summary>
    public void PlayBubbleText( List<DialogComponent> dialogs, bool isCinematic, IDialog textTrigger) {

        if (dialogs.Count > 0) {

            currentDialogs = dialogs;
            currentDialogIndex = 0;
            currentTextTrigger = textTrigger;

            // The sound memory is reset so a new conversation's first frustrated or laughing line
            // always plays its sound.
            lastKidAudio = 0;

            ShowDialog(currentDialogs[currentDialogIndex]);

            popupActive = true;
            this.isCinematic = isCinematic;

            // For cinematics the player is set idle, one camera target per line is queued and the
            // game switches to cinematic mode.
            if (isCinematic) {
                Player.Instance.SetPlayerState(Player.PlayerState.IDLE);
                AddCinematicTargets();
                cinematics.UseLetterbox = true;
                cinematics.Play();

                GameManager.Instance.SwitchToCinematicMode();
            }

            StartCoroutine(WaitBeforeTakingInput(1f));
            PlayOpenSound();
        }
    }

    /// <summary>
    /// Blocks advancing for waitTime seconds so the popup cannot be skipped right after it opens.
    /// </summary>
    IEnumerator WaitBeforeTakingInput(float waitTime) {

        canTakeInput = false;

        yield return new WaitForSeconds(waitTime);

        canTakeInput = true;

    }

    private void AddCinematicTargets() {
        for (int i = 0; i < currentDialogs.Count; i++) {
            cinematics.CinematicTargets.Add(currentDialogs[i].cinematicTarget);
        }
    }

    /// <summary>
    /// Turns off the given object once the delay has passed.
    /// </summary>
    IEnumerator HideObjectAfterSeconds(float seconds, GameObject objectToHide) {
        yield return new WaitForSeconds(seconds);
        objectToHide.SetActive(false);
    }

}
