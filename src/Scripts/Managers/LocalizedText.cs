/*
 * Text component whose Start, UpdateText and SetNewText, including the calls other scripts make,
 * only write the object's name and any given word to the Unity log.
 */
using TMPro;
using UnityEngine;

public class LocalizedText : MonoBehaviour
{
    private void Start()
    {
        Debug.Log(gameObject.name + " does not have Localization implemented yet.");
    }

    public void UpdateText()
    {
        Debug.Log(gameObject.name + " has update text call.");
    }

    public void SetNewText(string word)
    {
        Debug.Log(gameObject.name + " has set new text call: " + word);
    }
}
