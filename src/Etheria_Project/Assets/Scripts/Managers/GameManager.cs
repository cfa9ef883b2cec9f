/*
 * Drives the game's flow as a singleton. It moves between menu, intro, chapter, transition and
 * ending states, switches between story and dark-world mode, and starts, resumes or restarts
 * chapters. Each start resets per-chapter state, enables the matching ProCamera2D room set and
 * asks SceneLoader to load the scene. Objects of a loaded chapter sit in the public lists, which
 * room transitions walk to show or hide them using the ID of the camera's current room. Start
 * paths set currentChapterIndex before SetCameraRooms, since the room, spawn and save-data arrays
 * are all indexed by it. Found collectables wait in reservedCoins until a room transition
 * finishes, and PlayerKilled discards them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.Rendering;
using FMODUnity;


public class GameManager : MonoBehaviour
{
	public int playableChaptersCount = 4;

	/// <summary>
	/// Set by the first GameManager to wake; any later copy destroys its GameObject.
	/// </summary>
	public static GameManager Instance;

	public enum GameState
	{
		GAME, CINEMATIC, INGAMEMENU, TRANSITION, END, LOADING, MAINMENU, CONTROLS, CHAPTEREND, REPORT, INTRO, ENDING, TUTORIAL
	};
	/// <summary>
	/// Change it through SetGameState rather than by assignment, so that frame rate, input maps and
	/// music snapshots follow the new state.
	/// </summary>
	public GameState gameState;

	public enum GameMode
	{
		STORY, DARKWORLD
	};
	/// <summary>
	/// Change it through SetGameMode so the post-process profile matches. It selects which room,
	/// spawn and save arrays the chapter methods use.
	/// </summary>
	public GameMode gameMode;

	[SerializeField]
	private bool isDemo;

	public ProCamera2D mainCamera;
	public ParallaxOption parallaxCamera;

	/// <summary>
	/// Registries of objects in the loaded chapter. ResetObjectLists empties them at each chapter
	/// start, and ShowRoomObjects and HideRoomObjects walk them with the current room's ID.
	/// </summary>
	public List<ActiveRoom> activeRooms;
	public List<ActiveLights> activeLights;
	public List<IActiveObject> activeObjects;
	public List<IRoomParticle> roomParticles;

	/// <summary>
	/// Every collectable of the chapter; Respawn calls Spawn on each entry.
	/// </summary>
	public List<ICollectable> coins;
	public List<ICollectable> currentCoins;

	/// <summary>
	/// Checkpoints searched by room index or by room ID to find level starts, save points, level
	/// names and the current checkpoint.
	/// </summary>
	public List<Checkpoint> levelStartPoints;

	/// <summary>
	/// Indexed by chapter index for story mode. The dark array below is used for dark-world
	/// chapters and also for event maps.
	/// </summary>
	public ChapterStart[] playerSpawnPositions;
	public ChapterStart[] darkPlayerSpawnPositions;
	public ChapterInfo chapterInfo;

    #region Private Variables

    private GameState lastGameState;
	/// <summary>
	/// True when the chapter was entered at a saved position; WaitAndPlaySound reads it to choose
	/// the checkpoint or chapter-start sound.
	/// </summary>
	private bool startOnCheckpoint;

	[SerializeField]
	private ProCamera2DRooms introRoom;
	[SerializeField]
	private ProCamera2DRooms[] chapterRooms;
	[SerializeField]
	private ProCamera2DRooms[] darkChapterRooms;

	/// <summary>
	/// Time scale saved by StopGameTime and restored by ContinueGameTime.
	/// </summary>
	private float storedTimeScale = 1f;
	private int currentChapterIndex;

	/// <summary>
	/// Running total raised by SaveCollectibles. ResetObjectLists does not reset it.
	/// </summary>
	private int savedCollectablesCount = 0;
	/// <summary>
	/// Collectables found since the last completed room transition; StopRoomTransition saves them
	/// and PlayerKilled drops them.
	/// </summary>
	private List<ICollectable> reservedCoins;

    #endregion



    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(gameObject);
        }

		activeRooms = new List<ActiveRoom>();
		activeLights = new List<ActiveLights>();
		activeObjects = new List<IActiveObject>();
		roomParticles = new List<IRoomParticle>();
		coins = new List<ICollectable>();
		currentCoins = new List<ICollectable>();
		reservedCoins = new List<ICollectable>();

		// Play begins in the main menu: 60 fps target, menu input maps and the menu music
		// snapshot.
		SetGameState(GameState.MAINMENU);
	}

	void Start()
    {
		Cursor.visible = false;
		MusicHandler.Instance.StartMenuSnapshot();

		MenuController.Instance.OpenMainMenuAtStart();
		MenuHandler.Instance.OpenStartMenu();
	}

	/// <summary>
	/// Runs at the start of chapter loads so that objects of the previous scene are no longer
	/// shown, hidden or respawned.
	/// </summary>
	public void ResetObjectLists()
	{
		activeRooms.Clear();
		activeLights.Clear();
		activeObjects.Clear();
		roomParticles.Clear();
		coins.Clear();
		currentCoins.Clear();
		reservedCoins.Clear();
		levelStartPoints.Clear();
	}

	#region Setting Conditions

	public void SetGameState(GameState newGameState)
	{
		gameState = newGameState;

		if (gameState == GameState.GAME)
		{
			// A target of -1 lets the platform's default frame rate apply during play, while the
			// menu states cap it at 60.
			Application.targetFrameRate = -1;

			InputController.Instance.EnableActionControllerMaps();
			MusicHandler.Instance.StopMenuSnapshot();
			MusicHandler.Instance.StopInGameMenuSnapshot();
		}
		else if (gameState == GameState.INTRO)
		{
			Application.targetFrameRate = -1;
			MusicHandler.Instance.StopMenuSnapshot();
			MusicHandler.Instance.StopInGameMenuSnapshot();
		}
		else if (gameState == GameState.INGAMEMENU)
		{
			Application.targetFrameRate = 60;

			InputController.Instance.EnableMenuControllerMaps();
			MusicHandler.Instance.StartInGameMenuSnapshot();
		}
		else if (gameState == GameState.MAINMENU)
		{
			Application.targetFrameRate = 60;

			InputController.Instance.EnableMenuControllerMaps();
			MusicHandler.Instance.StopInGameMenuSnapshot();
			MusicHandler.Instance.StartMenuSnapshot();
		}
		else if (IsGameState(GameState.LOADING))
		{
			MusicHandler.Instance.StopInGameMenuSnapshot();
		}
	}

	public bool IsGameState(GameState gameState)
	{
		return (gameState == this.gameState);
	}

	public bool IsGameMode(GameMode gameMode)
	{
		return (gameMode == this.gameMode);
	}

    #endregion

    #region Loading

    /// <summary>
    /// Starts a story run at scene 0 from the player's current position, with the player as the
    /// only camera target. Unlike StartGame(int), it neither sets currentChapterIndex nor enables
    /// camera rooms.
    /// </summary>
    public void StartGame()
	{
		ResetObjectLists();
		ProCamera2D.Instance.RemoveAllCameraTargets();
		ProCamera2D.Instance.MoveCameraInstantlyToPosition(parallaxCamera.GetStoredPosition());

		PlayerStatsHandler.Instance.ResetChapterStats();
		SceneLoader.Instance.LoadScene(0, Player.Instance.transform.position);
		MenuController.Instance.HideMenu();
		UIHandler.Instance.ShowGameUI();

		CameraTarget target = new CameraTarget();
		target.TargetTransform = Player.Instance.transform;
		ProCamera2D.Instance.CameraTargets.Add(target);
		startOnCheckpoint = false;

		PlayerStatsHandler.Instance.ResetChapterStats();
		SetGameMode(GameMode.STORY);
	}

	/// <summary>
	/// Starts a chapter from its beginning in the current mode and clears that chapter's
	/// hasContinue flag in the save file. chapterIndex must be valid for the room set, spawn array
	/// and save-data array of that mode.
	/// </summary>
	public void StartGame(int chapterIndex)
	{
		MusicHandler.Instance.StopCurrentChapterSong(true);
		currentChapterIndex = chapterIndex;

		ResetObjectLists();
		PlayerStatsHandler.Instance.ResetLevelTimer();
		PlayerStatsHandler.Instance.SetChapterTimerUI(0f);
		PlayerStatsHandler.Instance.ResetChapterStats();
		Player.Instance.Reset();
		startOnCheckpoint = false;

		// Reads currentChapterIndex, so the index has to be assigned above first.
		SetCameraRooms();
		if (gameMode == GameMode.STORY)
		{ 
			PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[chapterIndex].hasContinue = false;
			SceneLoader.Instance.LoadScene(chapterIndex, playerSpawnPositions[chapterIndex].transform.position);
		}
		else if (gameMode == GameMode.DARKWORLD)
		{
			PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[chapterIndex].hasContinue = false;
			SceneLoader.Instance.LoadDarkScene(chapterIndex, darkPlayerSpawnPositions[chapterIndex].transform.position);
		}
		MenuController.Instance.HideMenu();
		UIHandler.Instance.ShowGameUI();
		MusicHandler.Instance.StopMenuSong();
		MusicHandler.Instance.StartMenuSnapshot();
	}

	/// <summary>
	/// Works like StartGame(int), but loads at spawnPos and sets startOnCheckpoint.
	/// GetSavedChapterStats runs after ResetChapterStats, so the reset does not follow it.
	/// </summary>
	public void StartGameFromCheckpoint(int chapterIndex, Vector3 spawnPos)
	{
		currentChapterIndex = chapterIndex;

		ResetObjectLists();
		PlayerStatsHandler.Instance.ResetLevelTimer();
		PlayerStatsHandler.Instance.ResetChapterStats();
		Player.Instance.Reset();
		startOnCheckpoint = true;

		SetCameraRooms();
		if (gameMode == GameMode.STORY)
			SceneLoader.Instance.LoadScene(chapterIndex, spawnPos, true);
		else if (gameMode == GameMode.DARKWORLD)
			SceneLoader.Instance.LoadDarkScene(chapterIndex, spawnPos, true);

		PlayerStatsHandler.Instance.GetSavedChapterStats(chapterIndex);
		MenuController.Instance.HideMenu();
		UIHandler.Instance.ShowGameUI();
		MusicHandler.Instance.StopMenuSong();
	}

	/// <summary>
	/// Forces dark-world mode before SetCameraRooms, so the dark room set of currentChapterIndex is
	/// the one enabled.
	/// </summary>
	public void StartSelectedDarkWorldChapter()
    {
		ResetObjectLists();
		PlayerStatsHandler.Instance.ResetLevelTimer();
		PlayerStatsHandler.Instance.ResetChapterStats();
		Player.Instance.Reset();
		startOnCheckpoint = false;

		SetGameMode(GameMode.DARKWORLD);
		SetCameraRooms();
		SceneLoader.Instance.LoadDarkScene(currentChapterIndex, darkPlayerSpawnPositions[currentChapterIndex].transform.position);
		MenuController.Instance.HideMenu();
		UIHandler.Instance.ShowGameUI();
		MusicHandler.Instance.StopMenuSong();
		MusicHandler.Instance.StartMenuSnapshot();
	}

	/// <summary>
	/// Tears down the finished chapter (cinematic targets, camera, boundaries, music, time scale)
	/// and starts the next index. For example, from chapter 2 it calls StartGame(3), so index 3
	/// must exist in the arrays.
	/// </summary>
	public void StartNextChapter()
    {
		ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>().CinematicTargets.Clear();
		Time.timeScale = 1f;
		MusicHandler.Instance.StopChapterSong(currentChapterIndex);
		MusicHandler.Instance.StopChapterAmbience();

		ResetObjectLists();
		ProCamera2D.Instance.RemoveAllCameraTargets();
		ProCamera2D.Instance.enabled = false;
		ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = false;
		MenuController.Instance.ShowInGameMenuEffects(false);
		parallaxCamera.RestorePosition();
		StartGame(currentChapterIndex + 1);
	}

	public void StartSelectedChapter()
    {
		StartGame(currentChapterIndex);
	}

	public void ContinueSelectedChapter()
    {
		if (IsGameMode(GameMode.STORY))
		{
			// A saved position of exactly Vector3.zero counts as no save, so the chapter starts
			// from its spawn point instead.
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[currentChapterIndex].savePosition != Vector3.zero)
				StartGameFromCheckpoint(currentChapterIndex, PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[currentChapterIndex].savePosition);
			else
				StartGame(currentChapterIndex);
		}
		else if (IsGameMode(GameMode.DARKWORLD))
		{
			if (PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[currentChapterIndex].savePosition != Vector3.zero)
				StartGameFromCheckpoint(currentChapterIndex, PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[currentChapterIndex].savePosition);
			else
				StartGame(currentChapterIndex);
		}
	}

	public void SetSelectedChapter(int chapterIndex)
    {
		currentChapterIndex = chapterIndex;
	}

	public int GetSelectedChapter()
    {
		return currentChapterIndex;
	}

	/// <summary>
	/// Loads the event scene of currentChapterIndex at that index's dark-world spawn position.
	/// Camera rooms follow the current mode, and startOnCheckpoint keeps its previous value.
	/// </summary>
	public void StartSelectedEventMap()
	{
		ResetObjectLists();
		PlayerStatsHandler.Instance.ResetLevelTimer();
		PlayerStatsHandler.Instance.ResetChapterStats();
		Player.Instance.Reset();

		SetCameraRooms();
		SceneLoader.Instance.LoadEventScene(currentChapterIndex, darkPlayerSpawnPositions[currentChapterIndex].transform.position);
		MenuController.Instance.HideMenu();
		UIHandler.Instance.ShowGameUI();
		MusicHandler.Instance.StopMenuSong();
	}

	public void ResetChapter()
	{
		Time.timeScale = 1f;
		// Stats are saved here first, before ResetObjectLists and StartGame reset them.
		PlayerStatsHandler.Instance.SaveStatsOnQuit();

		ResetObjectLists();
		Player.Instance.Reset();
		ProCamera2D.Instance.RemoveAllCameraTargets();
		ProCamera2D.Instance.enabled = false;
		ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = false;
		MenuController.Instance.ShowInGameMenuEffects(false);
		parallaxCamera.RestorePosition();
		StartGame(currentChapterIndex);
	}

	#endregion

	#region Gameplay

	public void StartChapter()
	{
		Player.Instance.StartChapter();
		PlayerStatsHandler.Instance.UpdateCoinUI();
		PlayerStatsHandler.Instance.UpdateLevelStatsToUI();

		MusicHandler.Instance.PlayChapterSong(currentChapterIndex);

		// Cinematic mode pauses input and the chapter timer; WaitAndPlaySound restarts the timer
		// 1.25 s later.
		SwitchToCinematicMode();
		StartCoroutine(WaitAndPlaySound(1.25f));
	}

	public void StartIntroAnimation()
    {
		StartIntroRoom();
	}

	private IEnumerator WaitAndPlayIntroVideo(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		MusicHandler.Instance.PlayCinematicSong(currentChapterIndex);
		VideoPlayerHandler.Instance.PlayIntroVideo(currentChapterIndex);
	}

	public void StartIntroRoom()
	{
		SceneLoader.Instance.LoadIntroScene();
		DisableCameraRooms();
		introRoom.enabled = true;
		MenuController.Instance.HideMenu();

		MusicHandler.Instance.StopMenuSong();
		ProCamera2DTransitionsFX.Instance.TransitionEnter();
	}

	public void StartGameEnding()
	{
		MenuController.Instance.HideMenu();
		MusicHandler.Instance.StopMenuSong();

		SceneLoader.Instance.LoadEndingScene();
		UIHandler.Instance.HideGameUI();
		DisableCameraRooms();
		introRoom.enabled = true;
	}

	public void StartPrologue()
	{
		SetSelectedChapter(7);
		StartSelectedChapter();
	}

	/// <summary>
	/// Any mode other than STORY uses darkChapterRooms.
	/// </summary>
	private void SetCameraRooms()
	{
		DisableCameraRooms();
		if (IsGameMode(GameMode.STORY))
			chapterRooms[currentChapterIndex].enabled = true;
		else
			darkChapterRooms[currentChapterIndex].enabled = true;
	}

	public void DisableCameraRooms()
	{
		for (int i = 0; i < chapterRooms.Length; i++)
		{
			chapterRooms[i].enabled = false;
		}

		for (int i = 0; i < darkChapterRooms.Length; i++)
		{
			darkChapterRooms[i].enabled = false;
		}

		introRoom.enabled = false;
	}

	public void SetGameMode(GameMode gameMode)
	{
		this.gameMode = gameMode;
		if (gameMode == GameMode.STORY)
			PostProcessController.Instance.SetGameBeautifyProfile();
		else if (gameMode == GameMode.DARKWORLD)
			PostProcessController.Instance.SetDarkWorldBeautifyProfile();
	}

	public void SetGameModeToStory()
	{
		gameMode = GameMode.STORY;
		PostProcessController.Instance.SetGameBeautifyProfile();
	}

	/// <summary>
	/// Returns true when the new mode is DARKWORLD, and false when it is STORY.
	/// </summary>
	public bool ToggleDarkWorld()
    {
		if (IsGameMode(GameMode.STORY))
        {
			SetGameMode(GameMode.DARKWORLD);
			return true;
		}
        else if (IsGameMode(GameMode.DARKWORLD))
        {
			SetGameMode(GameMode.STORY);
			return false;
		}

		return false;
	}

	public bool IsDemo()
	{
		return isDemo;
	}

	/// <summary>
	/// Picks the spawn array by mode and plays the checkpoint or chapter-start sound on the current
	/// chapter's entry, then restarts the timer paused by SwitchToCinematicMode.
	/// </summary>
	private IEnumerator WaitAndPlaySound(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		if (startOnCheckpoint)
        {
			(IsGameMode(GameMode.STORY) ? playerSpawnPositions : darkPlayerSpawnPositions)[currentChapterIndex].PlayStartCheckpoint();
		}
        else
        {
			(IsGameMode(GameMode.STORY) ? playerSpawnPositions : darkPlayerSpawnPositions)[currentChapterIndex].PlayStartChapter();
		}

		PlayerStatsHandler.Instance.StartChapterTimer();
	}

	public int GetCurrentChapterIndex()
	{
		return currentChapterIndex;
	}

    #endregion

    #region Active Rooms

    /// <summary>
    /// Every loop passes the ID of the current room of the current chapter's room set, and each
    /// registered object decides from it whether to show. Room particles are enabled whatever the
    /// room.
    /// </summary>
    public void ShowRoomObjects()
	{
		ProCamera2DRooms[] currentRoomsArray;
		if (IsGameMode(GameMode.STORY))
			currentRoomsArray = chapterRooms;
		else
			currentRoomsArray = darkChapterRooms;

		// Show all the rooms
		for (int i = 0; i < activeRooms.Count; i++)
		{
			activeRooms[i].Show(currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID);
		}
		for (int i = 0; i < activeObjects.Count; i++)
		{
			activeObjects[i].Show(currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID);
		}
		for (int i = 0; i < activeLights.Count; i++)
		{
			activeLights[i].ShowLights(currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID);
		}
		EnableRoomParticles();
	}

	/// <summary>
	/// Uses the same room lookup as ShowRoomObjects; after hiding, every registered room's
	/// activation is reset.
	/// </summary>
	public void HideRoomObjects()
	{
		ProCamera2DRooms[] currentRoomsArray;
		if (IsGameMode(GameMode.STORY))
			currentRoomsArray = chapterRooms;
		else
			currentRoomsArray = darkChapterRooms;

		// Hide all the rooms
		for (int i = 0; i < activeRooms.Count; i++)
		{
			activeRooms[i].Hide(currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID);
		}
		for (int i = 0; i < activeObjects.Count; i++)
		{
			activeObjects[i].Hide(currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID);
		}
		for (int i = 0; i < activeLights.Count; i++)
		{
			activeLights[i].HideLights(currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID);
		}

		for (int i = 0; i < activeRooms.Count; i++)
		{
			activeRooms[i].ResetRoomActivated();
		}
	}

	/// <summary>
	/// Does not read the camera rooms, reset activation or touch particles, so it needs no selected
	/// chapter.
	/// </summary>
	public void HideAllRoomObjects()
	{
		// Hide all the rooms
		for (int i = 0; i < activeRooms.Count; i++)
		{
			activeRooms[i].Hide("");
		}
		for (int i = 0; i < activeObjects.Count; i++)
		{
			activeObjects[i].Hide("");
		}
		for (int i = 0; i < activeLights.Count; i++)
		{
			activeLights[i].HideLights("");
		}
	}

	#endregion

	#region Room Particles

	public void EnableRoomParticles()
    {
		for (int i = 0; i < roomParticles.Count; i++)
        {
			roomParticles[i].Enable();
		}
	}

	public void DisableRoomParticles()
	{
		for (int i = 0; i < roomParticles.Count; i++)
		{
			roomParticles[i].Disable();
		}
	}

	#endregion

	#region Level Save Points

	/// <summary>
	/// Each start point that has isLevelStart and the given room index is passed to SetCheckPoint
	/// in list order. Play then resumes at time scale 1 and the player is killed.
	/// </summary>
	public void LoadSavePoint(int levelIndex)
	{
		for (int i = 0; i < levelStartPoints.Count; i++)
		{
			if (levelStartPoints[i].GetRoomIndex() == levelIndex && levelStartPoints[i].isLevelStart)
			{
				levelStartPoints[i].ResetSpawnPos();
				Player.Instance.SetCheckPoint(levelStartPoints[i], false);
			}
		}

		SwitchToGameMode();
		Time.timeScale = 1f;
		Player.Instance.KillPlayer();
	}

	public void SetSavePoint(int levelIndex)
	{
		for (int i = 0; i < levelStartPoints.Count; i++)
		{
			if (levelStartPoints[i].GetRoomIndex() == levelIndex && levelStartPoints[i].isLevelStart)
			{
				Player.Instance.SetCheckPoint(levelStartPoints[i], false);
			}
		}
	}

	/// <summary>
	/// If no start point matches the current room, GetCurrentRoomLevelIndex returns 99, and
	/// SetSavePoint sets nothing unless some start point reports index 99.
	/// </summary>
	public void RestartLevel()
    {
		SetSavePoint(GetCurrentRoomLevelIndex());
		SwitchToGameMode();
		Time.timeScale = 1f;
		Player.Instance.KillPlayer();
		MenuController.Instance.ShowInGameMenuEffects(false);
	}

	/// <summary>
	/// Matches isSavepoint, not isLevelStart like the save-point methods, and returns "-" when
	/// nothing matches.
	/// </summary>
	public string GetLevelName(int levelIndex)
	{
		for (int i = 0; i < levelStartPoints.Count; i++)
		{
			if (levelStartPoints[i].GetRoomIndex() == levelIndex && levelStartPoints[i].isSavepoint)
			{
				return levelStartPoints[i].GetLevelName();
			}
		}
		return "-";
	}

	/// <summary>
	/// Matches by room ID against the current camera room and returns the first hit's name, or "-"
	/// when none matches.
	/// </summary>
	public string GetCurrentLevelName()
	{
		ProCamera2DRooms[] currentRoomsArray;
		if (IsGameMode(GameMode.STORY))
			currentRoomsArray = chapterRooms;
		else
			currentRoomsArray = darkChapterRooms;

		for (int i = 0; i < levelStartPoints.Count; i++)
		{
			if (levelStartPoints[i].GetRoomID() == currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID)
			{
				return levelStartPoints[i].GetLevelName();
			}
		}
		return "-";
	}

	public int GetCurrentRoomLevelIndex()
	{
		ProCamera2DRooms[] currentRoomsArray;
		if (IsGameMode(GameMode.STORY))
			currentRoomsArray = chapterRooms;
		else
			currentRoomsArray = darkChapterRooms;

		for (int i = 0; i < levelStartPoints.Count; i++)
		{
			if (levelStartPoints[i].GetRoomID() == currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID)
			{
				return levelStartPoints[i].GetRoomIndex();
			}
		}
		// Fallback when no start point has the current room's ID.
		return 99;
	}

	public Checkpoint GetCurrentCheckpoint()
    {
		ProCamera2DRooms[] currentRoomsArray;
		if (IsGameMode(GameMode.STORY))
			currentRoomsArray = chapterRooms;
		else
			currentRoomsArray = darkChapterRooms;

		for (int i = 0; i < levelStartPoints.Count; i++)
		{
			if (levelStartPoints[i].GetRoomID() == currentRoomsArray[currentChapterIndex].Rooms[currentRoomsArray[currentChapterIndex].CurrentRoomIndex].ID)
			{
				return levelStartPoints[i];
			}
		}
		// No start point has the current room's ID.
		return null;
	}
	#endregion

	/// <summary>
	/// Calls Spawn on every entry in coins, not only the reserved ones, then shows the objects of
	/// the current room.
	/// </summary>
	public void Respawn()
	{
		foreach (ICollectable coin in coins)
			coin.Spawn();

		ShowRoomObjects();
		System.GC.Collect();
	}

	#region Setting Game States

	public void SwitchToCinematicMode()
	{
		SetGameState(GameState.CINEMATIC);
		Player.Instance.StopMovement();
		Player.Instance.CanControlMovement(false);
		PlayerStatsHandler.Instance.PauseChapterTimer();
	}

	/// <summary>
	/// Starts the chapter timer but leaves Time.timeScale as it is. ContinueGameFromInGameMenu
	/// instead restores the time scale and does not start the timer.
	/// </summary>
	public void SwitchToGameMode()
	{
		SetGameState(GameState.GAME);
		ProCamera2D.Instance.enabled = true;
		Player.Instance.ContinueMovement(false);
		Player.Instance.CanControlMovement(true);
		PlayerStatsHandler.Instance.StartChapterTimer();
		MenuController.Instance.ShowInGameMenuEffects(false);
	}

	public void ContinueGameFromInGameMenu()
	{
		SetGameState(GameState.GAME);
		ProCamera2D.Instance.enabled = true;
		Player.Instance.ContinueMovement(true);
		Player.Instance.CanControlMovement(true);
		MenuController.Instance.ShowInGameMenuEffects(false);
		ContinueGameTime();
	}

	public void ContinueGameFromIntroMenu()
	{
		SetGameState(GameState.INTRO);
		InputController.Instance.EnableActionControllerMaps();
		MenuController.Instance.ShowInGameMenuEffects(false);
	}

	/// <summary>
	/// Call these two in pairs. For example, a timeScale of 0.5 is stored and set to 0, and
	/// ContinueGameTime restores 0.5. Calling StopGameTime twice first would store 0.
	/// </summary>
	public void StopGameTime()
	{
		storedTimeScale = Time.timeScale;
		Time.timeScale = 0f;
	}

	public void ContinueGameTime()
	{
		Time.timeScale = storedTimeScale;
	}
	#endregion

	#region Room Transitions

	/// <summary>
	/// Ignored while LOADING or MAINMENU. Moving back from startRoom 3 to endRoom 2 resets and
	/// stops the level timer, while moving forward leaves it running. Objects are shown for the new
	/// room here and hidden in StopRoomTransition.
	/// </summary>
	public void StartRoomTransition(int endRoom,int startRoom)
	{
		if (gameState != GameState.LOADING && gameState != GameState.MAINMENU)
		{
			SetGameState(GameState.TRANSITION);
			PlayerStatsHandler.Instance.ResetDeathCount();

			Player.Instance.CanControlMovement(false);
			ShowRoomObjects();
			if (startRoom > endRoom)
			{
				PlayerStatsHandler.Instance.ResetLevelTimer();
				PlayerStatsHandler.Instance.StopLevelTimer();
			}
		}
	}

	/// <summary>
	/// Completes the transition by hiding objects outside the new room and committing the reserved
	/// collectables through SaveCollectibles.
	/// </summary>
	public void StopRoomTransition()
	{
		if (gameState != GameState.LOADING && gameState != GameState.MAINMENU)
		{
			SetGameState(GameState.GAME);
			HideRoomObjects();
			System.GC.Collect();

			Player.Instance.CanControlMovement(true);
			SaveCollectibles();
			PlayerStatsHandler.Instance.UpdateLevelStatsToUI();
		}
	}

	#endregion

	#region Collects

	public void PlayerKilled()
    {
		ResetReservedCollectables();

		PlayerStatsHandler.Instance.AddKillCount();
	}

	/// <summary>
	/// Example: with 3 reserved and savedCollectablesCount at 5, each of the 3 is saved, the count
	/// becomes 8, stats are saved and the reserve is cleared.
	/// </summary>
	public void SaveCollectibles()
    {
		for (int i = 0; i < reservedCoins.Count; i++)
        {
			reservedCoins[i].Save();
		}

		savedCollectablesCount += reservedCoins.Count;
		PlayerStatsHandler.Instance.SaveStats();
		ResetReservedCollectables();
	}

	/// <summary>
	/// There is no duplicate check: adding one collectable twice makes SaveCollectibles call Save
	/// on it twice and count it twice.
	/// </summary>
	public void FindCollectable(ICollectable collectable)
    {
		reservedCoins.Add(collectable);
	}

	public void ResetReservedCollectables()
    {
		reservedCoins.Clear();
	}

	#endregion
}
