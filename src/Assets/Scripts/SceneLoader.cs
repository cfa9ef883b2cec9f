/*
 * Loads chapter, dark-world, event, intro and ending scenes additively, and returns to the main
 * menu by unloading them. Each public Load method starts a coroutine that sets LOADING, disables
 * the camera, unloads any earlier gameplay scenes one at a time and loads the target through
 * LoadScene. It then re-targets and re-enables the camera before setting the final game state.
 * LoadingProgress exposes the progress of whichever load or unload is running. Instance is the
 * first SceneLoader to wake, and later copies destroy their GameObject.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader Instance;

    [SerializeField] private bool useAddressablesScenes;

    public SceneField[] chapterScenes;
    public SceneField introScene;
    public SceneField endingScene;
    public SceneField[] darkWorldScenes;
    public SceneField[] eventScenes;
    public GameObject blackScreen;
    public LoadingScreen loadingScreen;

    /// <summary>
    /// Holds a percentage from 0 to 100. Every LoadScene and UnloadScene step overwrites it, so it
    /// restarts for each scene in a sequence.
    /// </summary>
    private float _loadingProgress = 0f;
    public float LoadingProgress { get { return _loadingProgress; } }

    /// <summary>
    /// Last index passed to a Load method; LoadScenesInOrder hands it to the loading screen.
    /// </summary>
    private int sceneIndex;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // On startup any gameplay scenes already loaded are removed, and the game ends in the
        // MAINMENU state.
        UnloadScenes();
    }

    public void UnloadScenes()
    {
        // Only starts the coroutine; the unloads finish over later frames.
        StartCoroutine(UnloadScenesInOrder());
    }

    public void LoadScene(int sceneIndex, Vector2 playerSpawnPos, bool isCheckpoint = false)
    {
        this.sceneIndex = sceneIndex;

        // The black screen is shown before the coroutine starts, and LoadScenesInOrder hides it
        // once the new scene is framed.
        blackScreen.SetActive(true);
        SceneField sceneToLoad = chapterScenes[sceneIndex];
        StartCoroutine(LoadScenesInOrder(sceneToLoad, playerSpawnPos, isCheckpoint));
    }

    public void LoadIntroScene()
    {
        blackScreen.SetActive(true);
        SceneField sceneToLoad = introScene;
        StartCoroutine(LoadIntroSceneInOrder(sceneToLoad));
    }

    public void LoadEndingScene()
    {
        // Unlike the other loaders, this one does not switch on the black screen.
        SceneField sceneToLoad = endingScene;
        StartCoroutine(LoadEndingSceneInOrder(sceneToLoad));
    }

    public void LoadDarkScene(int sceneIndex, Vector2 playerSpawnPos, bool isCheckpoint = false)
    {
        this.sceneIndex = sceneIndex;

        blackScreen.SetActive(true);
        SceneField sceneToLoad = darkWorldScenes[sceneIndex];
        StartCoroutine(LoadScenesInOrder(sceneToLoad, playerSpawnPos, isCheckpoint));
    }

    /// <summary>
    /// Event scenes always load with isCheckpoint left false.
    /// </summary>
    public void LoadEventScene(int sceneIndex, Vector2 playerSpawnPos)
    {
        this.sceneIndex = sceneIndex;

        blackScreen.SetActive(true);
        SceneField sceneToLoad = eventScenes[sceneIndex];
        StartCoroutine(LoadScenesInOrder(sceneToLoad, playerSpawnPos));
    }

    IEnumerator LoadEndingSceneInOrder(SceneField sceneToLoad)
    {
        // Set game state
        GameManager.Instance.SetGameState(GameManager.GameState.LOADING);

        // Set player
        Player.Instance.SetPlayerPosition(new Vector3(0f, 0f, 0f));
        // Before the ending loads, the player is placed at the origin, set idle and given face
        // direction -1.
        Player.Instance.SetPlayerState(Player.PlayerState.IDLE);
        Player.Instance.SetFaceDir(-1);

        // Set camera
        ProCamera2D.Instance.enabled = false;
        ProCamera2D.Instance.Reset();

        // Wait briefly
        yield return new WaitForSeconds(0.5f);

        // Reset camera position
        ProCamera2D.Instance.transform.position = new Vector3(0f, 0f, ProCamera2D.Instance.transform.position.z);

        // Wait briefly
        yield return new WaitForSeconds(0.5f);

        // Unload previous scenes
        Scene currentScene = SceneManager.GetSceneByPath(introScene.SceneName);

        // Only chapter and dark-world scenes are unloaded here. Intro and event scenes are left as
        // they are, and each unload is awaited before the next starts.
        for (int i = 0; i < chapterScenes.Length; i++)
        {
            currentScene = SceneManager.GetSceneByPath(chapterScenes[i].SceneName);

            if (currentScene.isLoaded)
            {
                yield return StartCoroutine(UnloadScene(chapterScenes[i]));
            }
        }

        for (int i = 0; i < darkWorldScenes.Length; i++)
        {
            currentScene = SceneManager.GetSceneByPath(darkWorldScenes[i].SceneName);

            if (currentScene.isLoaded)
            {
                yield return StartCoroutine(UnloadScene(darkWorldScenes[i]));
            }
        }

        // The ending scene loads additively and is awaited before the camera is restored.
        yield return StartCoroutine(LoadScene(sceneToLoad));

        yield return new WaitForSeconds(0.2f);

        ProCamera2D.Instance.enabled = true;

        // The camera jumps straight to the Kid, drops its old targets, follows only the Kid and
        // turns numeric boundaries back on. The intro loader repeats this sequence, and the
        // chapter loader does the same with the Player as target.
        ProCamera2D.Instance.MoveCameraInstantlyToPosition(new Vector3(Kid.Instance.transform.position.x, Kid.Instance.transform.position.y, ProCamera2D.Instance.transform.position.z));
        ProCamera2D.Instance.RemoveAllCameraTargets(0f);
        CameraTarget target = new CameraTarget();
        target.TargetTransform = Kid.Instance.transform;
        ProCamera2D.Instance.CameraTargets.Add(target);
        ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = true;
        ProCamera2D.Instance.CenterOnTargets();

        // Wait briefly
        yield return new WaitForSeconds(0.3f);

        // Call transition
        ProCamera2DTransitionsFX.Instance.TransitionEnter();

        MusicHandler.Instance.StopMenuSnapshot();

        // Wait briefly
        yield return new WaitForSeconds(0.6f);

        // ENDING is set only after the 0.6 s wait that follows the transition.
        GameManager.Instance.SetGameState(GameManager.GameState.ENDING);
    }

    IEnumerator LoadIntroSceneInOrder(SceneField sceneToLoad)
    {
        // Set game state
        GameManager.Instance.SetGameState(GameManager.GameState.LOADING);

        // Set camera
        ProCamera2D.Instance.enabled = false;
        ProCamera2D.Instance.Reset();

        // Wait briefly
        yield return new WaitForSeconds(0.5f);

        // Reset camera position
        ProCamera2D.Instance.transform.position = new Vector3(0f, 0f, ProCamera2D.Instance.transform.position.z);

        // The intro path unloads nothing before loading. It shows the intro loading screen during
        // the next 0.5 s wait.
        loadingScreen.gameObject.SetActive(true);
        loadingScreen.SetIntroLoadingScreen();

        // Wait briefly
        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(LoadScene(sceneToLoad));

        yield return new WaitForSeconds(0.2f);

        ProCamera2D.Instance.enabled = true;

        ProCamera2D.Instance.MoveCameraInstantlyToPosition(new Vector3(Kid.Instance.transform.position.x, Kid.Instance.transform.position.y, ProCamera2D.Instance.transform.position.z));
        ProCamera2D.Instance.RemoveAllCameraTargets(0f);
        CameraTarget target = new CameraTarget();
        target.TargetTransform = Kid.Instance.transform;
        ProCamera2D.Instance.CameraTargets.Add(target);
        ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = true;
        ProCamera2D.Instance.CenterOnTargets();

        // The black screen covers the view from 0.1 s before TransitionExit until 1 s after it,
        // then is hidden together with the loading screen.
        blackScreen.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        ProCamera2DTransitionsFX.Instance.TransitionExit();

        yield return new WaitForSeconds(1f);

        blackScreen.SetActive(false);

        loadingScreen.gameObject.SetActive(false);

        MusicHandler.Instance.StopMenuSnapshot();

        // Wait briefly
        yield return new WaitForSeconds(0.6f);

        MusicHandler.Instance.PlayIntroSong();
        GameManager.Instance.SetGameState(GameManager.GameState.INTRO);
        // Control passes to the Kid only at the very end, after the INTRO state is set.
        Kid.Instance.SetInControl(true);
    }

    IEnumerator LoadScenesInOrder(SceneField sceneToLoad, Vector2 playerSpawnPos, bool isCheckpoint = false)
    {
        // Set game state
        GameManager.Instance.SetGameState(GameManager.GameState.LOADING);

        // The player is moved to the spawn position before anything unloads. Chapter skills, ghost
        // colour, smoke and ambience all use GameManager's current chapter index, not sceneIndex.
        Player.Instance.SetPlayerPosition(playerSpawnPos);

        // Set camera
        ProCamera2D.Instance.enabled = false;
        ProCamera2D.Instance.Reset();

        // Set skills
        PlayerSkills.Instance.EnableChapterSkills(GameManager.Instance.GetCurrentChapterIndex());

        // Set player and smoke effect color
        Player.Instance.SetPlayerGhostColor(GameManager.Instance.GetCurrentChapterIndex());
        ScreenEffectController.Instance.SetSmokeEffect(GameManager.Instance.GetCurrentChapterIndex());

        // Wait briefly
        yield return new WaitForSeconds(0.5f);

        // Reset camera position
        ProCamera2D.Instance.transform.position = new Vector3(0f, 0f, ProCamera2D.Instance.transform.position.z);

        MusicHandler.Instance.PlayChapterAmbience(GameManager.Instance.GetCurrentChapterIndex());

        loadingScreen.gameObject.SetActive(true);

        // The loading screen is shown in every mode, but only story and dark-world modes pick a
        // variant from sceneIndex.
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            loadingScreen.SetLoadingScreen(sceneIndex);
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            loadingScreen.SetDarkLoadingScreen(sceneIndex);
        }

        GameManager.Instance.parallaxCamera.moveParallax = true;

        yield return new WaitForSeconds(0.5f);

        // Unload previous scenes
        if (SceneManager.GetSceneByPath(introScene.SceneName).isLoaded)
        {
            yield return StartCoroutine(UnloadScene(introScene.SceneName));
        }

        if (SceneManager.GetSceneByPath(endingScene.SceneName).isLoaded)
        {
            yield return StartCoroutine(UnloadScene(endingScene.SceneName));
        }

        // With the intro and ending checks above, these loops unload every listed scene that is
        // still loaded, one after another. As a result none of them remains loaded when the target
        // scene loads.
        for (int i = 0; i < chapterScenes.Length; i++)
        {
            if (SceneManager.GetSceneByPath(chapterScenes[i].SceneName).isLoaded)
            {
                yield return StartCoroutine(UnloadScene(chapterScenes[i]));
            }
        }

        for (int i = 0; i < darkWorldScenes.Length; i++)
        {
            if (SceneManager.GetSceneByPath(darkWorldScenes[i].SceneName).isLoaded)
            {
                yield return StartCoroutine(UnloadScene(darkWorldScenes[i]));
            }
        }

        for (int i = 0; i < eventScenes.Length; i++)
        {
            if (SceneManager.GetSceneByPath(eventScenes[i].SceneName).isLoaded)
            {
                yield return StartCoroutine(UnloadScene(eventScenes[i]));
            }
        }

        yield return StartCoroutine(LoadScene(sceneToLoad));
        
        // Room objects are hidden right after the scene activates, before the camera is
        // re-enabled.
        GameManager.Instance.HideAllRoomObjects();

        yield return new WaitForSeconds(0.2f);

        ProCamera2D.Instance.enabled = true;

        ProCamera2D.Instance.MoveCameraInstantlyToPosition(new Vector3(Player.Instance.transform.position.x, Player.Instance.transform.position.y, ProCamera2D.Instance.transform.position.z));
        ProCamera2D.Instance.RemoveAllCameraTargets(0f);
        CameraTarget target = new CameraTarget();
        target.TargetTransform = Player.Instance.transform;
        ProCamera2D.Instance.CameraTargets.Add(target);
        ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = true;
        ProCamera2D.Instance.CenterOnTargets();

        // Wait briefly
        yield return new WaitForSeconds(0.3f);

        // The checkpoint that GameManager reports as current is marked triggered before the
        // fade-in and Respawn.
        GameManager.Instance.GetCurrentCheckpoint().SetTriggered();

        loadingScreen.gameObject.SetActive(false);

        MusicHandler.Instance.StopMenuSnapshot();

        blackScreen.SetActive(false);

        // Call transition
        ProCamera2DTransitionsFX.Instance.TransitionEnter();

        // Call respawn event
        GameManager.Instance.Respawn();

        // Wait briefly
        yield return new WaitForSeconds(0.6f);

        // This achievement is triggered on every completed load through this path; StartChapter
        // runs last.
        GamePlatformHandler.Instance.TriggerAchievement("ACH_GETTING_STARTED");
        
        GameManager.Instance.StartChapter();
    }

    IEnumerator LoadScene(string sceneName)
    {
        // With activation held back, Unity pauses the load at a progress of 0.9. Progress is
        // scaled to a percentage, so 0.45 / 0.9 gives 50, and 0.9 or more gives 100.
        AsyncOperation asyncScene = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        asyncScene.allowSceneActivation = false;

        while (!asyncScene.isDone)
        {
            _loadingProgress = Mathf.Clamp01(asyncScene.progress / .9f) * 100;

            if (asyncScene.progress >= 0.9f)
            {
                // Allowing activation at 0.9 lets isDone become true and ends the loop; without it
                // the loop would never finish.
                asyncScene.allowSceneActivation = true;
            }

            yield return null;
        }
    }

    IEnumerator UnloadScenesInOrder()
    {
        // Set game state
        GameManager.Instance.SetGameState(GameManager.GameState.LOADING);

        // Unload previous scenes
        if (SceneManager.GetSceneByPath(introScene.SceneName).isLoaded)
        {
            yield return StartCoroutine(UnloadScene(introScene.SceneName));
        }

        if (SceneManager.GetSceneByPath(endingScene.SceneName).isLoaded)
        {
            yield return StartCoroutine(UnloadScene(endingScene.SceneName));
        }

        for (int i = 0; i < chapterScenes.Length; i++)
        {
            if (SceneManager.GetSceneByPath(chapterScenes[i].SceneName).isLoaded)
            {
                yield return StartCoroutine(UnloadScene(chapterScenes[i]));
            }
        }

        for (int i = 0; i < darkWorldScenes.Length; i++)
        {
            if (SceneManager.GetSceneByPath(darkWorldScenes[i].SceneName).isLoaded)
            {
                yield return StartCoroutine(UnloadScene(darkWorldScenes[i]));
            }
        }

        for (int i = 0; i < eventScenes.Length; i++)
        {
            if (SceneManager.GetSceneByPath(eventScenes[i].SceneName).isLoaded)
            {
                yield return StartCoroutine(UnloadScene(eventScenes[i]));
            }
        }

        // Numeric boundaries are switched off before the camera jumps to the parallax camera's
        // stored position for the menu.
        ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = false;

        yield return new WaitForSeconds(0.1f);

        ProCamera2D.Instance.MoveCameraInstantlyToPosition(GameManager.Instance.parallaxCamera.GetStoredPosition());

        // Set game state
        GameManager.Instance.SetGameState(GameManager.GameState.MAINMENU);
    }

    IEnumerator UnloadScene(string sceneName)
    {
        // Progress is mapped to 0–100 the same way as in LoadScene, so LoadingProgress also moves
        // during unloads.
        AsyncOperation asyncScene = SceneManager.UnloadSceneAsync(sceneName);
        asyncScene.allowSceneActivation = false;

        while (!asyncScene.isDone)
        {
            _loadingProgress = Mathf.Clamp01(asyncScene.progress / .9f) * 100;

            if (asyncScene.progress >= 0.9f)
            {
                asyncScene.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
