/*
 * Keyboard test tool for stepping through localized dialog strings and tutorial popups. T swaps
 * between the dialogs and tutorials objects. L and K then step forward or back in whichever one is
 * active, and J jumps back to the first string. Strings are written to one TextMeshPro text by
 * casting the I2 LocalizedString to string.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class LocalizeDebugTester : MonoBehaviour
{
    [SerializeField]
    private LocalizedString[] localizedString;
    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private GameObject dialogs;
    [SerializeField]
    private GameObject tutorials;

    [SerializeField]
    private GameObject[] tutorialPopups;

    [SerializeField]
    private int textIndex;

    [SerializeField]
    private int tutorialIndex;

    private bool isTutorial;



    private void Start()
    {
        // textIndex, set in the inspector, must be a valid index into localizedString.
        text.text = (string)localizedString[textIndex];
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.L))
        {
            if(isTutorial)
            {
                for(int i = 0; i < tutorialPopups.Length; i++)
                {
                    tutorialPopups[i].SetActive(false);
                }
                // Tutorials wrap around: with four popups, stepping forward from index 3 gives 4,
                // which wraps to popup 0.
                tutorialIndex++;
                if(tutorialIndex < tutorialPopups.Length)
                {
                    tutorialPopups[tutorialIndex].SetActive(true);
                }
                else
                {
                    tutorialPopups[0].SetActive(true);
                    tutorialIndex = 0;
                }
            }
            else
            {
                textIndex++;

                if (textIndex < localizedString.Length)
                {
                    text.text = (string)localizedString[textIndex];
                }
                else
                {
                    // Strings do not wrap: stepping past the end leaves the index at Length and
                    // blanks the text. With three strings, the next K then goes back to index 2.
                    textIndex = localizedString.Length;
                    text.text = "";
                }

            }
            
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            if(isTutorial)
            {
                for (int i = 0; i < tutorialPopups.Length; i++)
                {
                    tutorialPopups[i].SetActive(false);
                }
                // Stepping back from popup 0 wraps to the last popup.
                tutorialIndex--;
                if (tutorialIndex >= 0)
                {
                    tutorialPopups[tutorialIndex].SetActive(true);
                }
                else
                {
                    tutorialIndex = tutorialPopups.Length - 1;
                    tutorialPopups[tutorialIndex].SetActive(true);
                }
            }
            else
            {
                textIndex--;
                if (textIndex >= 0)
                {
                    text.text = (string)localizedString[textIndex];
                }
                else
                {
                    // Stepping back before the first string leaves the index at -1 with blank
                    // text, so the next L shows index 0.
                    textIndex = -1;
                    text.text = "";
                }
             }
            
        }

        if (Input.GetKeyDown(KeyCode.J))
        {
            // J resets the string index even while tutorials are shown, and writes the text
            // straight away.
            textIndex = 0;
            text.text = (string)localizedString[textIndex];
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            // Entering tutorial mode always starts again at popup 0. Going back to dialogs keeps
            // the earlier textIndex and text.
            if(dialogs.activeSelf)
            {
                dialogs.SetActive(false);
                tutorials.SetActive(true);

                isTutorial = true;

                for (int i = 0; i < tutorialPopups.Length; i++)
                {
                    tutorialPopups[i].SetActive(false);
                }
                tutorialPopups[0].SetActive(true);
                tutorialIndex = 0;
            }
            else
            {
                dialogs.SetActive(true);
                tutorials.SetActive(false);
                isTutorial = false;
            }   
        }

    }
}
