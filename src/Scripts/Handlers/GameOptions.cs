/*
 * Stores player options in PlayerPrefs and applies the saved vsync count at startup. Boolean
 * options are ints under fixed keys, and each getter supplies its own default for a key never
 * written. Every setter saves PlayerPrefs immediately. The first instance becomes Instance and
 * applies VSync in Awake; duplicates destroy their GameObject and return first.
 */
using UnityEngine;

public class GameOptions : MonoBehaviour
{
	public static GameOptions Instance;

	public bool useDebugButtons;
	[SerializeField] private GameObject locTestCanvas;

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
		QualitySettings.vSyncCount = GetVSync();
	}

	public bool GetShowTimer() { return GetOption("ShowTimer", false); }
	public void SetShowTimer(bool value) { SetOption("ShowTimer", value); }
	public bool GetShowFPS() { return GetOption("ShowFPS", false); }
	public void SetShowFPS(bool value) { SetOption("ShowFPS", value); }
	public bool GetEnableRestartButton() { return GetOption("EnableRestartButton", true); }
	public void SetEnableRestartButton(bool value) { SetOption("EnableRestartButton", value); }
	public bool GetSkipCutscenes() { return GetOption("SkipCutscenes", false); }
	public bool GetExtraSpawnPoints() { return GetOption("ExtraSpawnPoints", false); }
	public bool GetShockwaveEffect() { return GetOption("ShockwaveEffect", true); }
	public bool GetShowSmokeEffect() { return GetOption("ShowSmokeEffect", true); }
	public bool GetScreenshake() { return GetOption("Screenshake", true); }
	public bool GetDashDirection() { return GetOption("DashDirection", false); }
	public bool GetShowParticles() { return GetOption("ShowParticles", true); }
	public bool GetSpeedrunMode() { return GetOption("SpeedrunMode", false); }

	public float GetRumblePercentage()
	{
		// Defaults to 1 when never set.
		return PlayerPrefs.GetFloat("RumblePercentage", 1f);
	}

	public void SetRumblePercentage(float value) { PlayerPrefs.SetFloat("RumblePercentage", value); PlayerPrefs.Save(); }

	public int GetVSync()
	{
		return PlayerPrefs.GetInt("VSync", 1);
	}

	public void SetVSync(int value)
	{
		PlayerPrefs.SetInt("VSync", value);
		PlayerPrefs.Save();
		// Applied at once as well as saved; Awake only reapplies it on the next start.
		QualitySettings.vSyncCount = value;
	}

	public void ToggleLocTestCanvas()
	{
		// Flips the canvas between shown and hidden.
		locTestCanvas.SetActive(!locTestCanvas.activeSelf);
	}

	private bool GetOption(string key, bool defaultValue)
	{
		// Any stored value other than 1, such as 2, reads as false.
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	/// <summary>
	/// Public, so callers can write keys that have no dedicated setter here.
	/// </summary>
	public void SetOption(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
