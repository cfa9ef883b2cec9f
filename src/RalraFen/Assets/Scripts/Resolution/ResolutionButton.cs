/*
 * A menu button that lets the player step through the monitor's supported resolutions with the
 * horizontal UI axis and apply the chosen one. On start it builds a label for each entry of
 * Screen.resolutions and selects the one that matches the current screen. Update moves the index
 * while the button is selected, and SetResolution applies that entry in the current full-screen
 * mode.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ResolutionButton : MenuButton, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    private TextMeshProUGUI resolutionText = default;
    [SerializeField]
    private List<string> resolutionList = default;
    private Resolution[] resolutions;
    private int currentResolutionIndex = 0;

    protected override void Start()
    {
        base.Start();
        GetResolutions();
    }

    private void Update()
    {
        if (isSelected)
        {
            if (playerInput.GetAxis("UIHorizontal") != 0)
            {
                // keyDown latches after one step and clears only when the axis reads exactly 0, so
                // holding the stick moves one entry per push.
                if (playerInput.GetAxis("UIHorizontal") > 0.5f && !keyDown)
                {
                    keyDown = true;

                    // The index stops at either end without wrapping, and the menu sound plays
                    // only when it actually changes.
                    if (currentResolutionIndex < resolutionList.Count - 1)
                    {
                        currentResolutionIndex += 1;
                        resolutionText.text = resolutionList[currentResolutionIndex];
                        MenuController.Instance.PlayMenuSound(1);
                    }
                }
                else if (playerInput.GetAxis("UIHorizontal") < -0.5f && !keyDown)
                {
                    keyDown = true;

                    if (currentResolutionIndex > 0)
                    {
                        currentResolutionIndex -= 1;
                        resolutionText.text = resolutionList[currentResolutionIndex];
                        MenuController.Instance.PlayMenuSound(2);
                    }
                }
            }
            else
            {
                keyDown = false;
            }
        }
    }

    private void GetResolutions()
    {
        resolutions = Screen.resolutions;

        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height + " - " + resolutions[i].refreshRate + " hz";
            // Labels read like "1920 x 1080 - 60 hz". Entries are appended, so resolutionList[i]
            // matches resolutions[i] only if the list starts empty.
            resolutionList.Add(option);

            // When several entries match, the last one wins; when none do, index 0 is shown.
            if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
            {
                if (resolutions[i].refreshRate == Screen.currentResolution.refreshRate)
                {
                    currentResolutionIndex = i;
                }
            }
        }

        resolutionText.text = resolutionList[currentResolutionIndex];
    }

    public void SetResolution()
    {
        Resolution resolution = resolutions[currentResolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);
    }

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        isSelected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
    }
}
