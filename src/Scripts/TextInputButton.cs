/*
 * Lets the player type a username into a TMP input field, reading raw keyboard text instead of the
 * field's own editing. Selecting the field clears it and starts input; each frame ListenUserInput
 * applies the typed characters, and a UISubmit press ends input once the name has at least two
 * characters. Ending input saves the name, clears the UI selection and runs a timed transition
 * into the game.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TMP_InputField))]
public class TextInputButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    private TMP_InputField textField;
    public int characterLimit = 15;

    private bool takingInput;
    private bool isSelected;
    private bool canStopTakingInput;
    private Rewired.Player playerInput;

    private void Awake()
    {
        playerInput = Rewired.ReInput.players.GetPlayer(0);
    }

    private void OnEnable()
    {
        // Runs on every enable, so the field shows the saved username each time it appears.
        textField = GetComponentInChildren<TMP_InputField>();
        GetPlayerName();
    }

    private void Update()
    {
        if (takingInput)
        {
            // canStopTakingInput was set from the text length on an earlier frame, so submit is
            // checked before this frame's typing; a rejected submit falls through to reading
            // input.
            if (playerInput.GetButtonDown("UISubmit") && canStopTakingInput)
            {
                StopTakingInput();
            }
            else
            {
                ListenUserInput();
                // Two characters is the minimum name length: "a" blocks submit, "ab" allows it.
                if (textField.text.Length >= 2)
                {
                    canStopTakingInput = true;
                }
                else
                {
                    canStopTakingInput = false;
                }
            }
        }
    }

    public void StartTakingInput()
    {
        MenuController.Instance.PlayMenuSound(0);
        // Clearing the field means typing starts from an empty name, not the saved one.
        textField.text = "";
        MenuHandler.Instance.SetTakingInput(true);
        takingInput = true;
        canStopTakingInput = false;
    }

    public void StopTakingInput()
    {
        textField.DeactivateInputField();
        MenuHandler.Instance.SetTakingInput(false);
        PlayerDataHandler.Instance.SetPlayerUsername(textField.text);
        takingInput = false;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        StartCoroutine(StartGame());
    }

    private IEnumerator StartGame()
    {
        // Exit transition, 1 s, swap from video to game, 1 s, then enter transition, so the swap
        // happens between the two transitions.
        ProCamera2DTransitionsFX.Instance.TransitionExit();
        yield return new WaitForSeconds(1f);
        VideoPlayerHandler.Instance.StopVideoAndStartGame();
        yield return new WaitForSeconds(1f);
        ProCamera2DTransitionsFX.Instance.TransitionEnter();
    }

    public void GetPlayerName()
    {
        textField.text = PlayerDataHandler.Instance.GetPlayerUsername();
    }

    /*
     * Reads the typed characters from the keyboard input
     * string and writes them into the text field.
     */
    private void ListenUserInput()
    {
        string typed = Input.inputString;
        for (int i = 0; i < typed.Length; i++)
        {
            char c = typed[i];
            switch (c)
            {
                case (char)8: // Backspace
                    if (textField.text.Length != 0)
                    {
                        textField.text = textField.text.Substring(0, textField.text.Length - 1);
                    }
                    break;
                // Newline and carriage return are ignored so Enter does not add a character.
                case (char)10:
                case (char)13:
                    break;
                default:
                    // Characters beyond characterLimit, 15 by default, are dropped.
                    if (textField.text.Length < characterLimit)
                    {
                        textField.text += c.ToString();
                    }
                    break;
            }
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        // Selecting the field, for example through UIHandler.OpenPlayerNameInput, starts input
        // immediately.
        StartTakingInput();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
    }
}
