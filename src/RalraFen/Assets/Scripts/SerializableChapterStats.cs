/*
 * Serializable summary of one chapter's result; the integer collectables count is stored as a
 * float.
 */
using UnityEngine;

[System.Serializable]
public class SerializableChapterStats
{
    public int chapterIndex;
    public int deathCount;
    public float bestTime;
    public float collectables;

    public SerializableChapterStats(int chapterIndex, float bestTime, int deathCount, int collectables)
    {
        this.chapterIndex = chapterIndex;
        this.bestTime = bestTime;
        this.deathCount = deathCount;
        this.collectables = collectables;
    }
}
