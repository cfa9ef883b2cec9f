/*
 * Syncs a menu toggle with a stored game option each time the button is enabled. OnEnable reads
 * the value from the GameOptions singleton that matches the serialized option type and pushes it
 * into the MenuToggleButton on the same GameObject. Only the displayed state is set here; nothing
 * in this class writes the option back.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour
{
    [SerializeField] private SettingsButtonType settingsButtonType;
    /// <summary>
    /// Each of the eleven values has its own branch in OnEnable. A new value needs a matching
    /// branch, or its toggle keeps whatever state it already showed.
    /// </summary>
    enum SettingsButtonType{ SHOW_TIMER, HIDE_CUTSCENES, SHOW_FPS, SCREENSHAKE, DASH_DIRECTION, EXTRA_SAVEPOINTS, SHOW_PARTICLES, RUMBLE, SHOW_SMOKE, SPEEDRUN_MODE, SHOCKWAVE };
    MenuToggleButton menuToggleButton;
    
    void OnEnable()
    {
        // Fetched again on every enable, so the MenuToggleButton must sit on this same GameObject.
        menuToggleButton = GetComponent<MenuToggleButton>();

        if(settingsButtonType == SettingsButtonType.SHOW_TIMER) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetShowTimer());
        if (settingsButtonType == SettingsButtonType.HIDE_CUTSCENES) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetSkipCutscenes());
        if (settingsButtonType == SettingsButtonType.SHOW_FPS) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetShowFPS());
        if (settingsButtonType == SettingsButtonType.SCREENSHAKE) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetScreenshake());
        // Rumble is stored as a percentage, so the toggle shows on only when it is exactly 1. For
        // example, 0.5 shows as off.
        if (settingsButtonType == SettingsButtonType.RUMBLE) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetRumblePercentage() == 1);
        if (settingsButtonType == SettingsButtonType.DASH_DIRECTION) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetDashDirection());
        if (settingsButtonType == SettingsButtonType.EXTRA_SAVEPOINTS) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetExtraSpawnPoints());
        if (settingsButtonType == SettingsButtonType.SHOW_PARTICLES) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetShowParticles());
        if (settingsButtonType == SettingsButtonType.SHOW_SMOKE) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetShowSmokeEffect());
        if (settingsButtonType == SettingsButtonType.SPEEDRUN_MODE) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetSpeedrunMode());
        if (settingsButtonType == SettingsButtonType.SHOCKWAVE) menuToggleButton.SetButtonSelection(GameOptions.Instance.GetShockwaveEffect());
    }
}
