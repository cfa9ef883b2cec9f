/*
 * A two-state toggle shown by activating one of two GameObjects: index 0 shows gameobjectOff and 1
 * shows gameobjectOn. ChangeSelection flips the state and plays the select sound.
 * SetButtonSelection sets it from a bool without any sound.
 */
using UnityEngine;

public class MenuToggleButton : MonoBehaviour
{
    [SerializeField] private GameObject gameobjectOff;
    [SerializeField] private GameObject gameobjectOn;

    private int currentSelectionIndex;

    public void ChangeSelection()
    {
        // Any value other than 0 becomes 0, but only 0 and 1 are ever stored.
        currentSelectionIndex = (currentSelectionIndex == 0) ? 1 : 0;

        SetSelection();
        MenuController.Instance.PlayMenuSound(0);
    }

    public int GetCurrentSelectionIndex()
    {
        return currentSelectionIndex;
    }

    public void SetButtonSelection(bool enabled)
    {
        if (enabled)
        {
            currentSelectionIndex = 1;
        }
        else
        {
            currentSelectionIndex = 0;
        }
        SetSelection();
    }

    /// <summary>
    /// A missing reference is logged and skipped, so the other object is still switched.
    /// </summary>
    private void SetSelection()
    {
        if (currentSelectionIndex == 0)
        {
            if (gameobjectOff != null)
            {
                gameobjectOff.SetActive(true);
            }
            else
            {
                Debug.Log("Toggle (Off) is missing from " + gameObject.name);
            }

            if (gameobjectOn != null)
            {
                gameobjectOn.SetActive(false);
            }
            else
            {
                Debug.Log("Toggle (On) is missing from " + gameObject.name);
            }
        }
        else
        {
            if (gameobjectOff != null)
            {
                gameobjectOff.SetActive(false);
            }
            else
            {
                Debug.Log("Toggle (Off) is missing from " + gameObject.name);
            }

            if (gameobjectOn != null)
            {
                gameobjectOn.SetActive(true);
            }
            else
            {
                Debug.Log("Toggle (On) is missing from " + gameObject.name);
            }
        }
    }
}
