/*
 * Plays story-mode intro clips through a VideoPlayer on a dedicated camera and hands control to
 * GameManager.StartGame(0) when a clip ends by being stopped or cannot play. It also shows and
 * fills a cutscene UI image for a button-press progress value. One instance is kept as Instance,
 * and later copies destroy their own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPlayerHandler : MonoBehaviour
{

    public static VideoPlayerHandler Instance;

    [SerializeField]
    private List<VideoClip> introVideos;
    [SerializeField]
    private GameObject cutsceneUI;
    [SerializeField]
    private Image buttonPressImage;
    private VideoPlayer videoPlayer;
    [SerializeField]
    private MeshRenderer videoRenderer;
    [SerializeField]
    private Camera videoCamera;

    /// <summary>
    /// True between PlayIntroVideo and StartGame, so ActivateCamera enables the camera only while a
    /// clip is meant to be showing.
    /// </summary>
    private bool videoPlaying;

    /// <summary>
    /// Destroy is deferred to the end of the frame, so a duplicate still runs the rest of Awake.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else 
        {
            Destroy(gameObject);
        }
        videoPlayer = GetComponent<VideoPlayer>();
        videoPlayer.frame = 0;
        SetCutsceneMenu(false);
    }

    private void Start()
    {
        videoPlayer.frame = 0;
        videoPlayer.loopPointReached += EndReached;
        // Preparation finishes asynchronously, so the camera is turned on again once the clip is
        // ready.
        videoPlayer.prepareCompleted += ActivateCamera;
    }


    public void PlayIntroVideo(int index)
    {
        // An index past the list throws; a null clip, or any mode other than STORY, skips straight
        // to the game.
        if (introVideos[index] != null && GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            videoPlaying = true;
            videoCamera.enabled = true;
            videoPlayer.clip = introVideos[index];
            videoPlayer.frame = 0;
            videoPlayer.Play();
            SetCutsceneMenu(false);

        }
        else 
        {
            StartGame();
        }
    }

    public void StopVideoAndStartGame() 
    {
        videoPlayer.Stop();
        StartGame();
    }

    void StartGame() 
    {
        videoPlaying = false;
        videoCamera.enabled = false;
        SetCutsceneMenu(false);
        GameManager.Instance.StartGame(0);
    }

    void EndReached(VideoPlayer vp)
    {
    }

    void ActivateCamera(VideoPlayer vp)
    {
        if (videoPlaying)
        {
            videoCamera.enabled = true;
        }
    }

    public void SetCutsceneMenu(bool active) 
    {
        cutsceneUI.SetActive(active);
    }

    /// <summary>
    /// Any positive amount shows the cutscene UI, but zero does not hide it; the double is cast to
    /// float for the image's fill.
    /// </summary>
    public void SetCutsceneButtonPressAmount(double fillAmount) 
    {
        if (fillAmount > 0) 
        {
            SetCutsceneMenu(true);
        }
        buttonPressImage.fillAmount = (float)fillAmount;
    }
}
