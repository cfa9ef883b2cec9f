/*
 * On each enable, shows buttonPlacementB and hides buttonPlacementA when the I2 Localization
 * current language is Japanese, and does the reverse for any other language; unassigned references
 * are skipped.
 */
using UnityEngine;

// Changes the button placement image of a tutorial
// depending on current language
public class TutorialLocalizationButtonPlacement : MonoBehaviour
{
    [SerializeField] private GameObject buttonPlacementA;
    [SerializeField] private GameObject buttonPlacementB;

    private void OnEnable()
    {
        // The language name is compared as an exact string.
        if (I2.Loc.LocalizationManager.CurrentLanguage == "Japanese")
        {
            if (buttonPlacementA != null)
            {
                buttonPlacementA.SetActive(false);
            }
            if (buttonPlacementB != null)
            {
                buttonPlacementB.SetActive(true);
            }
        }
        else
        {
            if (buttonPlacementA != null)
            {
                buttonPlacementA.SetActive(true);
            }
            if (buttonPlacementB != null)
            {
                buttonPlacementB.SetActive(false);
            }
        }
    }
}
