/*
 * Holds the scene-wide handle to Rewired player 0 and switches which of its controller map
 * categories, gameplay or menu, is enabled. The first instance becomes Instance; any later one
 * destroys its GameObject and returns before touching Rewired.
 */
using Rewired;
using UnityEngine;

public class InputController : MonoBehaviour
{
    public static InputController Instance;

    private const string actionCategory = "Default";
    private const string menuCategory = "UI";

    private Rewired.Player playerInput;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        playerInput = ReInput.players.GetPlayer(0);
    }

    public Rewired.Player GetPlayerInput()
    {
        return playerInput;
    }

    /// <summary>
    /// Enabling one category and disabling the other leaves only one category's maps active after
    /// the call.
    /// </summary>
    public void EnableActionControllerMaps()
    {
        playerInput.controllers.maps.SetMapsEnabled(true, actionCategory);
        playerInput.controllers.maps.SetMapsEnabled(false, menuCategory);
    }

    public void EnableMenuControllerMaps()
    {
        playerInput.controllers.maps.SetMapsEnabled(false, actionCategory);
        playerInput.controllers.maps.SetMapsEnabled(true, menuCategory);
    }
}
