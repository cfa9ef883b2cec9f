/*
 * Level picker in the in-game menu. While it is selected, horizontal input steps a level index
 * through GameManager's levelStartPoints with wraparound and shows the index as text, and
 * LoadLevel loads that save point. The index goes back to the current room's level whenever the
 * button starts or is enabled again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


public class LevelSelectButton : MenuButton, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    private TextMeshProUGUI levelSelectionText;

    private int selectedLevelIndex;

    protected override void Start()
    {
        base.Start();
        Reset();
    }

    private void Reset()
    {
        selectedLevelIndex = GameManager.Instance.GetCurrentRoomLevelIndex();
        levelSelectionText.text = selectedLevelIndex.ToString();
    }

    private void OnEnable()
    {
        Reset();
    }

    private void Update()
    {
        if (GameManager.Instance.gameState == GameManager.GameState.INGAMEMENU 
            && isSelected)
        {
            // keyDown, inherited from MenuButton, blocks repeats until the axis returns to exactly
            // zero. Values between -0.5 and 0.5 neither step nor release it.
            if (playerInput.GetAxis("UIHorizontal") != 0)
            {
                if (playerInput.GetAxis("UIHorizontal") > 0.5f && !keyDown)
                {
                    keyDown = true;
                    selectedLevelIndex++;

                    // Wraps past the last start point: with five points, stepping right from index
                    // 4 gives 0, and stepping left from 0 gives 4.
                    if (selectedLevelIndex > GameManager.Instance.levelStartPoints.Count - 1)
                        selectedLevelIndex = 0;

                    levelSelectionText.text = selectedLevelIndex.ToString();
                    MenuController.Instance.PlayMenuSound(1);
                    
                }
                else if (playerInput.GetAxis("UIHorizontal") < -0.5f && !keyDown)
                {
                    keyDown = true;
                    selectedLevelIndex--;

                    if (selectedLevelIndex < 0)
                        selectedLevelIndex = GameManager.Instance.levelStartPoints.Count - 1;

                    levelSelectionText.text = selectedLevelIndex.ToString();
                    MenuController.Instance.PlayMenuSound(2);
                    

                }
            }
            else
            {
                keyDown = false;
            }
        }
        
    }

    public void LoadLevel()
    {
        GameManager.Instance.LoadSavePoint(selectedLevelIndex);
    }

    /// <summary>
    /// isSelected, inherited, follows EventSystem selection and gates the input handling in Update.
    /// </summary>
    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        isSelected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
    }
}
