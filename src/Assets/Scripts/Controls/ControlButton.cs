/*
 * Shows the current binding of one Rewired action for player 0 on the last active controller of
 * selectedControllerType, either as a glyph sprite or as the element's name, and starts rebinding
 * through a parent ControlsSettings. SetButton finds the "Default" category and layout map, picks
 * the element map according to buttonType, stores its actionId and actionElementMapId, and draws
 * it through SetButtonImage. SetNewButton passes those stored ids to ControlsSettings, so it
 * relies on an earlier successful SetButton and on Start having found controlsSettings. Awake must
 * set playerInput first, because the controller property reads it in OnEnable and Start.
 */
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Class that represents a Rewired Action element map
// Can be assigned to a UI button and ControlsSettings will update the binding
public class ControlButton : MonoBehaviour
{
    /// <summary>
    /// An empty value makes SetButton skip every lookup and leave the display unchanged.
    /// </summary>
    public string actionName; 
    /// <summary>
    /// Only BUTTON mode uses this, matching it against each map's axisContribution;
    /// ControlsSettings turns Positive into AxisRange.Positive and anything else into Negative.
    /// </summary>
    public Pole axisType;
    public ButtonType buttonType;
    /// <summary>
    /// SetButton overwrites this on each lookup; ControlsSettings uses it as the map that receives
    /// the new binding.
    /// </summary>
    public ControllerMap controllerMap;

    /// <summary>
    /// Chooses which controller type's last active controller is read, whether the glyph lookup
    /// uses the joystick hardware type, and which ControlsSettings rebinding method SetNewButton
    /// calls.
    /// </summary>
    public ControllerType selectedControllerType;

    private int selectedControllerId;

    public Image buttonImage;
    [SerializeField]
    private bool hideInDemo = false;

    /// <summary>
    /// This is null when no controller of the selected type has been active yet; both public
    /// methods return early in that case.
    /// </summary>
    private Controller controller
    {
        get
        {
            return playerInput.controllers.GetLastActiveController(selectedControllerType);
        }
    }

    [HideInInspector]
    public Rewired.Player playerInput;
    private ControlsSettings controlsSettings;

    private TextMeshProUGUI text;

    public enum ButtonType
    {
        BUTTON,
        AXIS,
        UNIVERSAL
    }

    /// <summary>
    /// These keep their previous values when a lookup finds nothing.
    /// </summary>
    private int actionId;
    private int actionElementMapId;
    private ActionElementMap actionElementMap;


    void Awake()
    {
        playerInput = ReInput.players.GetPlayer(0);
        text = GetComponentInChildren<TextMeshProUGUI>();
    }

    void Start()
    {
        // Only the object is deactivated here; the rest of Start still runs.
        if (hideInDemo)
        {
            if (GameManager.Instance.IsDemo())
                gameObject.SetActive(false);
        }

        controlsSettings = GetComponentInParent<ControlsSettings>();

        SetButton();
    }

    private void OnEnable()
    {
        SetButton();
        
    }
    public void SetNewButton()
    {
        
        if (controller == null)
            return;
        
        // The glyph stays hidden while input is awaited; ControlsSettings.OnStopped calls
        // SetButton on every button, which redraws it.
        buttonImage.enabled = false;
        
       if (selectedControllerType == ControllerType.Joystick)
           controlsSettings.SetJoystickButton(actionId,actionElementMapId,this);
       else
           controlsSettings.SetKeyboardButton(actionId,actionElementMapId,this);
   }

    public void SetButton()
    {
        
        if (controller == null)
            return;
        
        if(actionName != "")
        {
            controllerMap = playerInput.controllers.maps.GetMap(
                controller.type, //Get the type of controller currently active - Keyboard or Gamepad
                controller.id, //Get the controllerId of the gamepad currently active. Keyboard is typically id 0
                "Default", //Make sure to use the correct category of Action Maps. Categories can be changed in the Inspector under Input Manager.
                "Default" //Make sure to use the proper Layout Id. This will vary depending on your needs. Use the Layout Manager in the editor to see your Layout Ids.
            );

            // UNIVERSAL takes the first element map of any kind for the action.
            if (buttonType == ButtonType.UNIVERSAL)
            {
                ActionElementMap actionElementMap = playerInput.controllers.maps.GetFirstElementMapWithAction(controller
                    ,actionName, false);


                SetButtonImage(actionElementMap);
                
                if(actionElementMap != null)
                {
                    actionId = actionElementMap.actionId;
                    actionElementMapId = actionElementMap.id;
                }

            }
            else if(buttonType == ButtonType.AXIS)
            {
                ActionElementMap actionElementMap = playerInput.controllers.maps.GetFirstAxisMapWithAction(controller, actionName, false);
                SetButtonImage(actionElementMap);
                if (actionElementMap != null)
                {
                    actionId = actionElementMap.actionId;
                    actionElementMapId = actionElementMap.id;
                }
            }
            else if(buttonType == ButtonType.BUTTON)
            {
                // BUTTON collects every button map for the action and keeps the last one whose
                // pole equals axisType. For example, if the action has a positive and a negative
                // map and axisType is Negative, only the negative map is shown; if none match, the
                // image is hidden.
                var maps = new List<ActionElementMap>();
                playerInput.controllers.maps.GetButtonMapsWithAction(controller,actionName, false, maps);

                if(maps.Count > 0)
                {
                    bool wasFound = false;

                    foreach (var map in maps)
                    {
                        if (map.axisContribution == axisType)
                        {
                            SetButtonImage(map);
                            if (map != null)
                            {
                                wasFound = true;
                                actionId = map.actionId;
                                actionElementMapId = map.id;
                            }
                        }
                    }

                    if(!wasFound)
                    {
                        SetButtonImage(null);
                    }

                }
                else
                {
                    SetButtonImage(null);
                }

            }
            

        }
        
       
    }

    /// <summary>
    /// Null hides the image and leaves the text unchanged. Otherwise a glyph is looked up, using
    /// the joystick's hardware type GUID as well when the selected type is Joystick. When no glyph
    /// exists, the element name is written to the text and the sprite keeps its old value. Without
    /// an Image, only the name is shown.
    /// </summary>
    private void SetButtonImage(ActionElementMap aem)
    {
        if (aem != null)
        {
            if (buttonImage)
            {
                buttonImage.enabled = true;
                Sprite controllerGlyph;
                if (selectedControllerType == ControllerType.Joystick)
                {
                    // The cast holds because controller is the last active controller of the
                    // Joystick type here.
                    controllerGlyph = ControllerGlyphs.GetGlyph(((Joystick)controller).hardwareTypeGuid, aem.elementIdentifierId,aem.axisRange);

                    if(controllerGlyph != null)
                    {
                        buttonImage.sprite = controllerGlyph;
                    }
                    else
                    {
                        text.text = aem.elementIdentifierName;
                    }
                   
                }
                else
                {
                    controllerGlyph = ControllerGlyphs.GetGlyph(aem.elementIdentifierId, aem.axisRange);
                    

                    if (controllerGlyph != null)
                    {
                        buttonImage.sprite = controllerGlyph;
                    }
                    else
                    {
                        text.text = aem.elementIdentifierName;
                    }

                }
                
            }
            else
                text.text = aem.elementIdentifierName;
        }
        else
        {
            
            if (buttonImage)
                buttonImage.enabled = false;
        }


    }

}
