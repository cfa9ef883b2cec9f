/*
 * Switches between an intro loading screen and indexed story and dark loading screens. Each call
 * first hides every screen in both lists and the intro, then shows only the requested one.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject introLoadingScreen;
    [SerializeField]
    private List<GameObject> loadingScreens;
    [SerializeField]
    private List<GameObject> darkLoadingScreens;

    /// <summary>
    /// loadingScreenIndex must be a valid index into loadingScreens. The dark variant indexes
    /// darkLoadingScreens the same way.
    /// </summary>
    public void SetLoadingScreen(int loadingScreenIndex)
    {
        foreach (GameObject screen in loadingScreens)
        {
            screen.SetActive(false);
        }

        foreach (GameObject screen in darkLoadingScreens)
        {
            screen.SetActive(false);
        }
        
        introLoadingScreen.SetActive(false);

        loadingScreens[loadingScreenIndex].SetActive(true);
    }

    public void SetDarkLoadingScreen(int loadingScreenIndex)
    {
        foreach (GameObject screen in loadingScreens)
        {
            screen.SetActive(false);
        }

        foreach (GameObject screen in darkLoadingScreens)
        {
            screen.SetActive(false);
        }

        introLoadingScreen.SetActive(false);

        darkLoadingScreens[loadingScreenIndex].SetActive(true);
    }

    /// <summary>
    /// Shows only the intro, with both indexed lists hidden.
    /// </summary>
    public void SetIntroLoadingScreen()
    {
        foreach (GameObject screen in loadingScreens)
        {
            screen.SetActive(false);
        }

        foreach (GameObject screen in darkLoadingScreens)
        {
            screen.SetActive(false);
        }

        introLoadingScreen.SetActive(true);
    }
}
