/// <summary>
/// Serializable container that wraps an array of chapter statistics so it can be stored as one
/// object.
/// </summary>
[System.Serializable]
public class PlayerStatsData
{
    public SerializableChapterStats[] chapterStats;
}
