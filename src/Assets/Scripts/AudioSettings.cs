/*
 * Keeps three FMOD mixer buses (master, game, music) in step with saved PlayerPrefs values and
 * with two slider controls per bus, and drives a slow-motion snapshot from the game's time scale.
 * Awake looks up the buses and starts the snapshot. Start then loads the saved volumes into the
 * buses and copies them to the sliders. Each public setter saves the new value, updates both
 * sliders and sets the bus, all in one call.
 */
using UnityEngine;

using FMODUnity;
using FMOD.Studio;
using FMOD;
using TMPro;
using UnityEngine.UI;
public class AudioSettings : MonoBehaviour
{
    /// <summary>
    /// These defaults stay in use for any bus whose PlayerPrefs key has never been written.
    /// </summary>
    private float MasterVolume = 0.8f;
    private float SFXVolume = 0.8f;
    private float MusicVolume = 0.8f;

    /// <summary>
    /// Every setter writes to both sliders of a bus, so the pair always shows the same value.
    /// </summary>
    [SerializeField]
    SliderButton MasterVolSlider = null;
    [SerializeField]
    SliderButton MasterVolSlider2 = null;
    [SerializeField]
    SliderButton GameSFXVolSlider = null;
    [SerializeField]
    SliderButton GameSFXVolSlider2 = null;
    [SerializeField]
    SliderButton MusicVolSlider = null;
    [SerializeField]
    SliderButton MusicVolSlider2 = null;

    Bus Master;
    Bus GameSFX;
    Bus Music;

    EventInstance slowMotionEvent;
    ParameterInstance slowMotionParameter;

    void Awake()
    {
        Music = FMODUnity.RuntimeManager.GetBus("bus:/Master/Music");
        GameSFX = FMODUnity.RuntimeManager.GetBus("bus:/Master/Game");
        Master = FMODUnity.RuntimeManager.GetBus("bus:/Master");

        // The snapshot is started once and left running, and Update changes only its intensity
        // parameter.
        slowMotionEvent = FMODUnity.RuntimeManager.CreateInstance("snapshot:/SlowMotion");
        slowMotionEvent.getParameter("Slowmotion_Intensity", out slowMotionParameter);

        slowMotionEvent.start();
    }

    void Start()
    {
        SetVolumes();
        SetSliders();
    }

    private void Update()
    {
        // Passes the raw time scale as the intensity: 1 at normal speed, 0.5 at half speed.
        slowMotionParameter.setValue(Time.timeScale);
    }

    private void SetVolumes()
    {
        if (PlayerPrefs.HasKey("MasterVol"))
        {
            MasterVolume = PlayerPrefs.GetFloat("MasterVol");
        }

        if (PlayerPrefs.HasKey("GameVol"))
        {
            SFXVolume = PlayerPrefs.GetFloat("GameVol");
        }

        if (PlayerPrefs.HasKey("MusicVol"))
        {
            MusicVolume = PlayerPrefs.GetFloat("MusicVol");
        }

        Master.setVolume(MasterVolume);
        GameSFX.setVolume(SFXVolume);
        Music.setVolume(MusicVolume);
    }

    private void SetSliders()
    {
        MasterVolSlider.SetSliderValue(MasterVolume);
        MasterVolSlider2.SetSliderValue(MasterVolume);
        GameSFXVolSlider.SetSliderValue(SFXVolume);
        GameSFXVolSlider2.SetSliderValue(SFXVolume);
        MusicVolSlider.SetSliderValue(MusicVolume);
        MusicVolSlider2.SetSliderValue(MusicVolume);
    }

    public void SetMasterVolume(float newVolume)
    {
        PlayerPrefs.SetFloat("MasterVol", newVolume);
        MasterVolume = newVolume;
        MasterVolSlider.SetSliderValue(MasterVolume);
        MasterVolSlider2.SetSliderValue(MasterVolume);

        // A zero is saved and shown on the sliders as 0, but the bus receives 0.0001 instead.
        if(newVolume == 0)
        {
            newVolume = 0.0001F;
        }

        Master.setVolume(newVolume);
    }

    public void SetSfxVolume(float newVolume)
    {
        PlayerPrefs.SetFloat("GameVol", newVolume);
        SFXVolume = newVolume;
        GameSFXVolSlider.SetSliderValue(SFXVolume);
        GameSFXVolSlider2.SetSliderValue(SFXVolume);

        if (newVolume == 0)
        {
            newVolume = 0.0001F;
        }

        GameSFX.setVolume(newVolume);
    }

    public void SetMusicVolume(float newVolume)
    {
        PlayerPrefs.SetFloat("MusicVol", newVolume);
        MusicVolume = newVolume;
        MusicVolSlider.SetSliderValue(MusicVolume);
        MusicVolSlider2.SetSliderValue(MusicVolume);

        if (newVolume == 0)
        {
            newVolume = 0.0001F;
        }

        Music.setVolume(newVolume);
    }
}
