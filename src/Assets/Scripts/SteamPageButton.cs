/*
 * Opens a fixed store page in the default browser through Application.OpenURL.
 */
using UnityEngine;

public class SteamPageButton : MonoBehaviour
{
    public void OpenSteamPage()
    {
        Application.OpenURL("https://store.steampowered.com/app/1222340/Sockventure/");
    }
}
