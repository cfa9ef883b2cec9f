using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Handles hovering over a save slot button and retrives and displays its information.
/// </summary>
public class SaveSlotButton : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private int saveSlotIndex = default;
    [SerializeField]
    private SaveSlotsMenu saveSlotMenu = null;

    /// <summary>
    /// Fires on any selection, including keyboard or gamepad navigation, not only pointer hover.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        saveSlotMenu.SetInfo(saveSlotIndex);
    }
}
