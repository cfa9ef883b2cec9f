/*
 * Steps a label through an inspector list of terms with horizontal input while selected, one step
 * per push, clamped at both ends. Each step plays MenuController's next or previous sound. Callers
 * read or set the chosen index.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.EventSystems;
using TMPro;

public class MenuLeaderboardsSelect : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI selectionText;
    [SerializeField, I2.Loc.TermsPopup] private List<string> selectionList;

    private bool isSelected;

    private bool keyDown;
    private int currentSelectionIndex;

    [HideInInspector] public Rewired.Player playerInput;

    private void Awake()
    {
        playerInput = ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// The class implements no select-handler interface, so these run only when something calls
    /// them directly.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isSelected)
        {
            // A step needs the axis past ±0.5 with keyDown clear. keyDown clears only when the
            // axis reads exactly 0, so holding the stick, or easing it back to 0.3, gives one
            // step. At either end a push sets keyDown but makes no step or sound.
            if (playerInput.GetAxis("UIHorizontal") != 0)
            {
                if (playerInput.GetAxis("UIHorizontal") > 0.5f && !keyDown)
                {
                    keyDown = true;
                    if (currentSelectionIndex < (selectionList.Count - 1))
                    {
                        ++currentSelectionIndex;
                        SetSelectionText();
                        MenuController.Instance.PlayMenuSound(1);
                    }
                }
                else if (playerInput.GetAxis("UIHorizontal") < -0.5f && !keyDown)
                {
                    keyDown = true;
                    if (currentSelectionIndex > 0)
                    {
                        --currentSelectionIndex;
                        SetSelectionText();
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

    private void SetSelectionText()
    {
        selectionText.text = selectionList[currentSelectionIndex];
    }

    public int GetCurrentSelectionIndex()
    {
        return currentSelectionIndex;
    }

    /// <summary>
    /// No range check: an index below 0, or at least selectionList.Count, makes the List indexer
    /// throw in SetSelectionText.
    /// </summary>
    public void SetCurrentSelectionIndex(int newSelectionIndex)
    {
        currentSelectionIndex = newSelectionIndex;
        SetSelectionText();
    }
}
