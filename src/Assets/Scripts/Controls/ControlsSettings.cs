using Rewired;
using Rewired.UI.ControlMapper;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The empty path keeps this component out of the Add Component menu.
/// </summary>
[AddComponentMenu("")]
public class ControlsSettings : MonoBehaviour
{
    private const string category = "Default";
    private const string layout = "Default";
    private const string uiCategory = "UI";

   

    public TextMeshProUGUI controllerNameUIText = null;
    public TextMeshProUGUI statusUIText = null;

    InputMapper inputMapper = new InputMapper();

    private ControlButton[] controlButtons;

    public GameObject popup;
    [SerializeField]
    private ControllerType selectedControllerType = ControllerType.Joystick;
    private ControlButton currentControlButton;
    private int selectedControllerId;

    Controller currentController;
    /// <summary>
    /// Player 0 is looked up again on every access.
    /// </summary>
    private Rewired.Player player
    {
        get
        {
            return ReInput.players.GetPlayer(0);
        }
    }

    /// <summary>
    /// Null when no controller of the selected type is active. The map to replace is looked up
    /// here.
    /// </summary>
    private ControllerMap controllerMap
    {
        get
        {
            if (controller == null)
                return null;
            return player.controllers.maps.GetMap(
                controller.type, //Get the type of controller currently active - Keyboard or Gamepad
                controller.id, //Get the controllerId of the gamepad currently active. Keyboard is typically id 0
                category, //Make sure to use the correct category of Action Maps. Categories can be changed in the Inspector under Input Manager.
                layout //Make sure to use the proper Layout Id. This will vary depending on your needs. Use the Layout Manager in the editor to see your Layout Ids.
            );
        }
    }
    private InputMapper.ConflictFoundEventData conflictData;

    private Controller controller
    {
        get
        {
            return player.controllers.GetLastActiveController(selectedControllerType);
        }
    }

    void OnEnable()
    {
        // An early return here leaves no subscriptions and controlButtons null. SetButtons fills
        // controlButtons itself when it is needed.
        if (!ReInput.isReady) return; // Rewired hasn't been initialized yet

        // Subscribe to events
        // These events will occur after an InputMapping.Context (see next section) is started with Start()
        inputMapper.options.timeout = 5.0f;
        // Mouse movement is ignored so moving the mouse while listening is never bound.
        inputMapper.options.ignoreMouseXAxis = true;
        inputMapper.options.ignoreMouseYAxis = true;
        // Only plain keys are captured. A key held with a modifier is not accepted.
        inputMapper.options.allowKeyboardKeysWithModifiers = false;
        // Added on every enable. OnDisable calls RemoveAllEventListeners, so handlers do not
        // stack.
        inputMapper.InputMappedEvent += OnInputMapped;
        inputMapper.StoppedEvent += OnStopped;
        inputMapper.ConflictFoundEvent += OnConflictFound;

        // Subscribe to controller connected and disconnected events
        // Since the current active Joystick could be disconnected, we must
        // change the active Joystick back to the keyboard/mouse
        ReInput.ControllerConnectedEvent += OnControllerChanged;
        ReInput.ControllerDisconnectedEvent += OnControllerChanged;

        controlButtons = GetComponentsInChildren<ControlButton>();



        statusUIText.text = "";

        // Seeded here so the first Update does not refresh all buttons again.
        currentController = controller;
        if (controller != null && controllerNameUIText != null)
        {
            controllerNameUIText.text = controller.name;
        }

    }

    void OnDisable()
    {
        // Stop listening
        inputMapper.Stop();
        inputMapper.RemoveAllEventListeners();

        // Unsubscribe from events
        ReInput.ControllerConnectedEvent -= OnControllerChanged;
        ReInput.ControllerDisconnectedEvent -= OnControllerChanged;
    }

    void Update()
    {
       
       

        // Polled each frame. A change in the last active controller of the selected type rebinds
        // every button's display.
        if (currentController != controller)
        {
            SetButtons();
            currentController = controller;
            if(controller != null && controllerNameUIText != null)
            {
                controllerNameUIText.text = controller.name;
            }
            
        }
    }

    void SetButtons()
    {
        if(controlButtons == null)
            controlButtons = GetComponentsInChildren<ControlButton>();

        foreach (var button in controlButtons)
        {
            button.SetButton();
        }
    }

    /// <summary>
    /// This overwrites the player's joystick bindings. The buttons are refreshed, then the reset is
    /// saved so it persists.
    /// </summary>
    public void LoadDefaultJoystickMaps()
    {
        player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
        SetButtons();
        ReInput.userDataStore.Save();

    }

    public void LoadDefaultKeyboardMaps()
    {
        player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
        SetButtons();
        ReInput.userDataStore.Save();

    }

    /// <summary>
    /// index is the action id. Unlike the joystick path, this does not check for an active
    /// controller.
    /// </summary>
    public void SetKeyboardButton(int index,int actionElementMapToReplaceId,ControlButton controlButton)
    {

        currentControlButton = controlButton;
        // This function starts Input Mapping for a particular Action and Controller with some options
        StartCoroutine(StartListeningDelayed(index, actionElementMapToReplaceId));
        // Coroutine to delay listening for 0.1 second


    }

    public void SetJoystickButton(int index,int actionElementMapToReplaceId, ControlButton controlButton)
    {
        if (controller == null)
            return;

        currentControlButton = controlButton;
        // Start listening for input after a short delay to allow for
        // the button press which started the assignment process to leave
        // the stick in a non-neutral position. You may experience
        // instantaneous button binding if the joystick was left in a 
        // non-zero state otherwise. This is especially apparent
        // if you do not have the Rewired Mouse Input Module component

        StartCoroutine(StartListeningDelayed(index, actionElementMapToReplaceId));
    }

    IEnumerator StartListeningDelayed(int actionid,int actionElementMapToReplaceId)
    {
        // Realtime wait, so listening still starts when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.1f); // short delay

        // This function starts Input Mapping for a particular Action and Controller with some options
        inputMapper.Start(
            new InputMapper.Context
            {
                actionId = actionid, // The ID of the Player Action to map to the new Element
                controllerMap = currentControlButton.controllerMap, // The Controller to map the new Element from
                actionRange = currentControlButton.axisType == Pole.Positive ? AxisRange.Positive : AxisRange.Negative, // The positive or negative side of a split axis action
                actionElementMapToReplace = controllerMap.GetElementMap(actionElementMapToReplaceId)
            }
        );


        // Stops the press being captured from also navigating the menu. WaitAndEnableUIControls
        // turns the UI maps back on.
        player.controllers.maps.SetMapsEnabled(false, uiCategory); // disable menu controls while listening

        statusUIText.text = "...";
    }

    /// <summary>
    /// Runs on timeout or cancel as well as after a mapping, so the popup always closes and the
    /// buttons are refreshed.
    /// </summary>
    void OnStopped(InputMapper.StoppedEventData data)
    {
        popup.SetActive(false);
        statusUIText.text = "";
        SetButtons();
        StartCoroutine(WaitAndEnableUIControls());

    }

    IEnumerator WaitAndEnableUIControls()
    {
        // Waits so the press that ended listening is not also read by the re-enabled UI maps.
        yield return new WaitForSecondsRealtime(0.1f); // short delay

        player.controllers.maps.SetMapsEnabled(true, uiCategory); // re-enable menu controls
    }

    void OnInputMapped(InputMapper.InputMappedEventData data)
    {
        statusUIText.text = data.actionElementMap.actionDescriptiveName + " is set to " + data.actionElementMap.elementIdentifierName;


        // Each successful mapping is saved at once.
        ReInput.userDataStore.Save();

        popup.SetActive(false);

    }

    void OnControllerChanged(ControllerStatusChangedEventArgs args)
    {
        // Saved bindings are reloaded before the refresh. Connects and disconnects share this
        // handler.
        ReInput.userDataStore.Load();

        SetButtons();
        
        currentController = controller;
        if (controller != null && controllerNameUIText != null)
        {
            controllerNameUIText.text = controller.name;
        }
    }

    void OnConflictFound(InputMapper.ConflictFoundEventData data)
    {

        conflictData = data;

        // Figure out if the found conflicting element mapping is from a protected action
        if (data.isProtected)
        {
            // The conflicting mapping is from a protected action in a game-specific conflict category

            // The action is protected, so display a message
            statusUIText.text = "Declined";

            // A protected conflicting action is declined with Ignore.
            conflictData.responseCallback(InputMapper.ConflictResponse.Ignore);
        }
        else
        {
            // The conflicting mapping is from an unprotected action in a user-assignable conflict category

            bool replaceConflict = true;

            if (selectedControllerType == ControllerType.Joystick)
            {
                // On joystick, a conflict with any movement action declines the new binding. The
                // match is by exact descriptive name, so renaming one of these actions removes its
                // protection.
                foreach (var conflict in conflictData.conflicts)
                {
                    if (conflict.elementMap.actionDescriptiveName == "Move Vertical" ||
                        conflict.elementMap.actionDescriptiveName == "Move Horizontal" ||
                        conflict.elementMap.actionDescriptiveName == "Move Up" ||
                        conflict.elementMap.actionDescriptiveName == "Move Down" ||
                        conflict.elementMap.actionDescriptiveName == "Move Left" ||
                        conflict.elementMap.actionDescriptiveName == "Move Right")
                    {
                        replaceConflict = false;
                        statusUIText.text = "Declined";


                        conflictData.responseCallback(InputMapper.ConflictResponse.Ignore);
                        return;
                    }


                }
            }

            // Reached only when no movement conflict returned early, so the conflicting mapping is
            // replaced.
            if (replaceConflict)
                conflictData.responseCallback(InputMapper.ConflictResponse.Replace);
            else
                conflictData.responseCallback(InputMapper.ConflictResponse.Ignore);


        }
    }

}
