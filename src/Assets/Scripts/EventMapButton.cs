/*
 * Turns on the locked overlay image when SetEventMapButton is called.
 */
using UnityEngine;
using UnityEngine.UI;
public class EventMapButton : MonoBehaviour
{
    public GameObject lockedImage;

    public void SetEventMapButton()
    {
        lockedImage.SetActive(true);
    }
}
