/*
 * Creates one set of FMOD event instances for menu snapshots and for menu, chapter, cinematic,
 * intro and sock-screen music, and lets other code start, stop and steer them. Awake makes the
 * first MusicHandler the static Instance. Any later handler destroys its own GameObject before
 * creating anything, so only the first one holds instances. Each instance is built once in Awake
 * from the serialized event paths and reused; nothing in this class releases them, so playing a
 * stopped sound restarts the same instance. PlayChapterSong and PlayCinematicSong both set
 * currentChapterSong, which StopCurrentChapterSong stops; PlayChapterAmbience sets
 * currentChapterAmbience for StopChapterAmbience.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class MusicHandler : MonoBehaviour
{
	/// <summary>
	/// Stays null until the first handler's Awake runs, so callers that go through Instance need
	/// that Awake to have happened.
	/// </summary>
	public static MusicHandler Instance;

	[EventRef] [SerializeField] private string menuSnapshot;
	[EventRef] [SerializeField] private string inGameMenuSnapshot;
	[EventRef] [SerializeField] private string menuSong;
	/// <summary>
	/// PlayChapterSong, StopChapterSong and SetChapterSongParameter all use chapterIndex as the
	/// position in this array, so entry i must be chapter i's song.
	/// </summary>
	[EventRef] [SerializeField] private string[] chapterSongs;
	/// <summary>
	/// PlayCinematicSong uses the same chapterIndex numbering as the chapter songs.
	/// </summary>
	[EventRef] [SerializeField] private string[] cinematicSongs;
	[EventRef] [SerializeField] private string[] chapterAmbiences;
	[EventRef] [SerializeField] private string introSong;
	[EventRef] [SerializeField] private string introAmbient;
	[EventRef] [SerializeField] private string introMachineSong;
	[EventRef] [SerializeField] private string sockScreenSong;

	private EventInstance menuSnapshotInstance;
	private EventInstance inGameMenuSnapshotInstance;
	private EventInstance menuSongInstance;
	private EventInstance[] chapterSongInstances;
	private EventInstance[] cinematicSongInstances;
	private EventInstance[] chapterAmbienceInstances;
	private EventInstance introSongInstance;
	private EventInstance introAmbientInstance;
	private EventInstance introMachineSongInstance;
	private EventInstance sockScreenSongInstance;

	/// <summary>
	/// Holds a default, unstarted struct until PlayChapterSong or PlayCinematicSong assigns it.
	/// </summary>
	private EventInstance currentChapterSong;
	private EventInstance currentChapterAmbience;

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			// The duplicate returns before creating instances, so the first handler stays the only
			// owner of the event instances.
			Destroy(gameObject);
			return;
		}

		menuSnapshotInstance = RuntimeManager.CreateInstance(menuSnapshot);
		inGameMenuSnapshotInstance = RuntimeManager.CreateInstance(inGameMenuSnapshot);
		menuSongInstance = RuntimeManager.CreateInstance(menuSong);
		chapterSongInstances = CreateInstances(chapterSongs);
		cinematicSongInstances = CreateInstances(cinematicSongs);
		chapterAmbienceInstances = CreateInstances(chapterAmbiences);
		introSongInstance = RuntimeManager.CreateInstance(introSong);
		introAmbientInstance = RuntimeManager.CreateInstance(introAmbient);
		introMachineSongInstance = RuntimeManager.CreateInstance(introMachineSong);
		sockScreenSongInstance = RuntimeManager.CreateInstance(sockScreenSong);
	}

	/// <summary>
	/// Builds one instance per path, in the same order, so instance i matches path i; an empty
	/// array gives an empty array.
	/// </summary>
	private EventInstance[] CreateInstances(string[] paths)
	{
		EventInstance[] instances = new EventInstance[paths.Length];
		for (int i = 0; i < paths.Length; i++)
		{
			instances[i] = RuntimeManager.CreateInstance(paths[i]);
		}
		return instances;
	}

	public void StartMenuSnapshot() { menuSnapshotInstance.start(); }
	public void StopMenuSnapshot() { menuSnapshotInstance.stop(STOP_MODE.ALLOWFADEOUT); }
	public void StartInGameMenuSnapshot() { inGameMenuSnapshotInstance.start(); }
	public void StopInGameMenuSnapshot() { inGameMenuSnapshotInstance.stop(STOP_MODE.ALLOWFADEOUT); }

	public void PlayMenuSong() { menuSongInstance.start(); }
	public void StopMenuSong() { menuSongInstance.stop(STOP_MODE.ALLOWFADEOUT); }

	public void PlayChapterSong(int chapterIndex)
	{
		// Replacing the current song does not stop the one that was playing before; callers stop
		// it first if needed.
		currentChapterSong = chapterSongInstances[chapterIndex];
		currentChapterSong.start();
	}

	public void StopChapterSong(int chapterIndex)
	{
		// Goes by index rather than by currentChapterSong, so it still reaches this chapter's song
		// after a cinematic song has become current.
		chapterSongInstances[chapterIndex].stop(STOP_MODE.ALLOWFADEOUT);
	}

	public void StopCurrentChapterSong(bool allowFadeOut)
	{
		// With true the song fades out; with false it is cut off at once.
		currentChapterSong.stop(allowFadeOut ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
	}

	public void PlayCinematicSong(int chapterIndex)
	{
		// The cinematic song becomes current, so a later StopCurrentChapterSong stops it and not
		// the chapter song.
		currentChapterSong = cinematicSongInstances[chapterIndex];
		currentChapterSong.start();
	}

	public void SetChapterSongParameter(int chapterIndex, string parameterName, float value)
	{
		ParameterInstance parameter;
		// The parameter is looked up by name on every call and always targets the chapter song,
		// even while a cinematic song is current.
		chapterSongInstances[chapterIndex].getParameter(parameterName, out parameter);
		parameter.setValue(value);
	}

	public void PlayChapterAmbience(int chapterIndex)
	{
		// Like the chapter song, the previous ambience keeps playing unless StopChapterAmbience
		// was called first.
		currentChapterAmbience = chapterAmbienceInstances[chapterIndex];
		currentChapterAmbience.start();
	}

	public void StopChapterAmbience() { currentChapterAmbience.stop(STOP_MODE.ALLOWFADEOUT); }

	public void PlayIntroSong() { introSongInstance.start(); }
	public void PlayIntroAmbient() { introAmbientInstance.start(); }

	public void SetIntroAmbientParameter(float value)
	{
		ParameterInstance parameter;
		introAmbientInstance.getParameter("intro", out parameter);
		parameter.setValue(value);
	}

	public void PlayIntroMachineSong() { introMachineSongInstance.start(); }
	public void StopIntroMachineSong() { introMachineSongInstance.stop(STOP_MODE.ALLOWFADEOUT); }
	public void PlaySockScreenSong() { sockScreenSongInstance.start(); }
	public void StopSockScreenSong() { sockScreenSongInstance.stop(STOP_MODE.ALLOWFADEOUT); }
}
