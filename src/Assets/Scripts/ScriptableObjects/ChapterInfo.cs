/*
 * Asset listing each chapter's name, index and challenge time, in separate arrays for normal and
 * dark chapters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ChapterInfoData", menuName = "GameData/ChapterInfo", order = 1)]
public class ChapterInfo : ScriptableObject
{
    [System.Serializable]
    public class ChapterInfoData
    {
        public string name;
        public int chapterIndex;
        public float challengeTime;
    }

    public ChapterInfoData[] chapterInfos;
    public ChapterInfoData[] darkChapterInfos;
}
