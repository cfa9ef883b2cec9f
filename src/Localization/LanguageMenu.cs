/*
 * Maps a language enum to a locale code and assigns it to the I2 localization manager's current
 * language, either from an explicit argument or from the value set in the Inspector. A coroutine
 * can also wait for a separate LocalizationManager singleton to finish loading before refreshing
 * its texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LanguageMenu : MonoBehaviour
{
    public enum Language { ENGLISH, FRANCAIS, DEUTSCH, ITALIANO, ESPANOL, FINNISH, CHINESE, KOREAN, JAPANESE }

    [SerializeField]
    private Language languageIndex;

    /// <summary>
    /// An if/else chain with one code per enum member; a value outside the nine members matches no
    /// branch and leaves the current language unchanged.
    /// </summary>
    public void SetLanguage(Language languageIndex)
    {
        if (languageIndex == Language.ENGLISH)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en-US";
        }
        else if (languageIndex == Language.FRANCAIS)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "fr-FR";
        }
        else if (languageIndex == Language.DEUTSCH)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "de";
        }
        else if (languageIndex == Language.ITALIANO)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "it";
        }
        else if (languageIndex == Language.ESPANOL)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "es-ES";
        }
        else if (languageIndex == Language.FINNISH)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "fi";
        }
        else if (languageIndex == Language.CHINESE)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "zh";
        }
        else if (languageIndex == Language.KOREAN)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "ko";
        }
        else if (languageIndex == Language.JAPANESE)
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = "ja";
        }
    }

    /// <summary>
    /// Applies the Inspector-set languageIndex through the overload above.
    /// </summary>
    public void SetLanguage ()
    {
        SetLanguage(languageIndex);
    }

    /// <summary>
    /// Polls once per frame until the load reports ready, then calls UpdateTexts once.
    /// </summary>
    IEnumerator SetAndUpdateLanguage ()
    {
        while (!LocalizationManager.Instance.LoadIsReady())
        {
            yield return null;
        }
        LocalizationManager.Instance.UpdateTexts();
    }
}
