/*
 * A stepped menu slider driven by Rewired input. While this GameObject is the EventSystem's
 * selected object, pushing the UIHorizontal axis past 0.5 in either direction moves sliderValue
 * one step. Each step invokes UpdateValue with the value as a fraction of maxSliderValue, plays a
 * menu sound and updates the child Slider. keyDown makes each push count once. SetSliderValue
 * takes a fraction from outside and scales it to steps without raising the event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A concrete serializable subclass lets the inspector show and store UpdateValue's listeners.
/// </summary>
[System.Serializable]
public class FloatEvent : UnityEvent<float> { }

public class SliderButton : MonoBehaviour
{

    [SerializeField] private float maxSliderValue = 20;
    [SerializeField] private float sliderValue;
    [SerializeField] private Image fillImage;

    public FloatEvent UpdateValue;

    Rewired.Player playerInput;
    bool isSelected;
    bool keyDown;
    Slider slider;
    void Awake()
    {
        playerInput = Rewired.ReInput.players.GetPlayer(0);
    }

    void Start()
    {
        if (UpdateValue == null)
            UpdateValue = new FloatEvent();

        slider = GetComponentInChildren<Slider>();
    }

    void OnEnable()
    {
        SetSlider();
    }

    void Update()
    {
        if(EventSystem.current.currentSelectedGameObject == gameObject)
        {
            // Only an axis value of exactly zero clears keyDown. A tilt between zero and 0.5
            // neither steps nor re-arms.
            if(playerInput.GetAxis("UIHorizontal") != 0)
            {
                if (!keyDown)
                {
                    if (playerInput.GetAxis("UIHorizontal") > 0.5f)
                    {
                        if(sliderValue < maxSliderValue)
                        {
                            sliderValue += 1;
                            // For example, with a maximum of 20, stepping from 10 to 11 sends
                            // 0.55.
                            UpdateValue.Invoke(sliderValue / maxSliderValue);
                            
                            MenuController.Instance.PlayMenuSound(1);
                        }
                        keyDown = true;
                        SetSlider();
                    }
                    else if(playerInput.GetAxis("UIHorizontal") < -0.5f)
                    {
                        // The value stops decreasing once it is 0.1 or below.
                        if(sliderValue > 0.1f)
                        {
                            sliderValue -= 1;
                            UpdateValue.Invoke(sliderValue / maxSliderValue);
                            MenuController.Instance.PlayMenuSound(2);
                        }
                        keyDown = true;
                        SetSlider();
                    }
                }
            }
            else
            {
                keyDown = false;
            }
        }
    }

    public void SetSliderValue(float value)
    {
        // For example, 0.75 with a maximum of 20 gives 15 steps.
        sliderValue = value * maxSliderValue;
        SetSlider();
    }

    void SetSlider()
    {
        if(slider == null)
        {
            slider = GetComponentInChildren<Slider>();
        }

        if(slider != null)
        {
            // The raw step count is written, not the fraction, so the child Slider's range is
            // expected to run from 0 to maxSliderValue.
            slider.value = sliderValue;
        }
    }
}
