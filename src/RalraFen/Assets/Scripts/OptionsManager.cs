/*
 * Keeps the music, sound and volume settings in PlayerPrefs. On start it restores the saved values
 * into the UI controls, and each later change to a control is written straight back.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsManager : MonoBehaviour
{
    public static OptionsManager Instance;

    [SerializeField]
    private Toggle musicToggleButton;
    [SerializeField]
    private Toggle soundsToggleButton;
    [SerializeField]
    private Slider volumeSlider;
    private int musicToggle = 1;
    private int soundsToggle = 1;
    private float volume = 1f;

    private void Awake()
    {
        // A second instance destroys its whole GameObject, so only the first one's controls are
        // wired.
        if (Instance == null)
        {
            Instance = this;
            Init();
        }
        else
        {
            Debug.Log("Only one OptionsManager is allowed in the scene!");
            DestroyImmediate(gameObject);
        }
    }

    private void Init()
    {
        // Listeners are added before the saved values are applied, so setting isOn or value fires
        // them and writes the same value back.
        soundsToggleButton.onValueChanged.AddListener(ToggleSounds);
        musicToggleButton.onValueChanged.AddListener(ToggleMusic);
        volumeSlider.onValueChanged.AddListener(SetVolume);

        if (PlayerPrefs.HasKey("music"))
        {
            musicToggle = PlayerPrefs.GetInt("music");
            musicToggleButton.isOn = musicToggle == 1;
        }

        if (PlayerPrefs.HasKey("sounds"))
        {
            soundsToggle = PlayerPrefs.GetInt("sounds");
            soundsToggleButton.isOn = soundsToggle == 1;
        }

        if (PlayerPrefs.HasKey("volume"))
        {
            volume = PlayerPrefs.GetFloat("volume");
            volumeSlider.value = volume;
        }
    }

    private void ToggleMusic(bool toggle)
    {
        // Stored as 1 for on and 0 for off, to match the == 1 test in Init.
        PlayerPrefs.SetInt("music", toggle ? 1 : 0);
    }

    private void ToggleSounds(bool toggle)
    {
        PlayerPrefs.SetInt("sounds", toggle ? 1 : 0);
    }

    private void SetVolume(float value)
    {
        PlayerPrefs.SetFloat("volume", value);
    }
}
