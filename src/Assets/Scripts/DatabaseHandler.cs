/*
 * Keeps a single scene-wide instance and forwards finished run times to GamePlatformHandler's
 * leaderboard.
 */
using UnityEngine;
using Steamworks;

public class DatabaseHandler : MonoBehaviour
{
    public static DatabaseHandler Instance;
	public HandlerState handlerState;
	public LeaderboardsHandler leaderboardsHandler;
    private void Awake()
    {
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			// A second handler removes only this component, not its GameObject; the first instance
			// stays in Instance.
			DestroyImmediate(this);
		}
	}

	public enum HandlerState
    {
		READY,
		SEARCHING
    }

	public void GetChapterScores(int chapterIndex)
    {

    }
	public void AddScores(float time)
	{
		GamePlatformHandler.Instance.AddNewTimeToLeaderboard(time);

	}

	public struct Score
	{
		public string name;
		public string score;
		public string deaths;
		public string collectables;
		public string flagged;
	}
}
