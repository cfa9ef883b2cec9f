/*
 * Builds a fresh save slot: a named slot with chapter records for the normal and dark worlds,
 * sized by whether GameManager reports a demo build, plus 21 skin flags with only the first owned.
 * GetAcquiredSkin reads a flag and treats indices past the list as not owned.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
    /// <summary>
    /// Static, so it is not part of the serialized slot data.
    /// </summary>
    public static SaveData current;
    public string name;
    public bool newGame = true;
    public string playerName = "Player";
    public List<ChapterData> chapterDatas = new List<ChapterData>();
    public List<ChapterData> darkChapterDatas = new List<ChapterData>();
    public int totalDeaths;
    public float totalTime;
    public int currentSkinIndex = 0;
    public List<bool> acquiredSkins = new List<bool>();
    public bool doubleJumpSkill = false;
    public bool wallJumpSkill = false;
    public bool dashSkill = false;
    public bool stompSkill = false;

    public SaveData(int saveSlotIndex)
    {
        // check Game Manager IsDemo
        if (GameManager.Instance.IsDemo())
        {
            name = "Save Slot " + saveSlotIndex;

            // A demo gets three chapters and one dark chapter, and the full game gets eight of
            // each, named Chapter_1 onward.
            for (int i = 0; i < 3; i++)
            {
                chapterDatas.Add(new ChapterData(i));
            }

            for (int i = 0; i < 1; i++)
            {
                darkChapterDatas.Add(new ChapterData(i));
            }
        }
        else
        {
            name = "Save Slot " + saveSlotIndex;

            for (int i = 0; i < 8; i++)
            {
                chapterDatas.Add(new ChapterData(i));
            }

            for (int i = 0; i < 8; i++)
            {
                darkChapterDatas.Add(new ChapterData(i));
            }
        }

        for (int i = 0; i < 21; i++)
        {
            acquiredSkins.Add(false);
        }

        if (acquiredSkins.Count > 0)
        {
            // Skin 0 starts owned, so currentSkinIndex 0 points at an owned skin.
            acquiredSkins[0] = true;
        }

        doubleJumpSkill = false;
        wallJumpSkill = false;
        dashSkill = false;
        stompSkill = false;
        currentSkinIndex = 0;
    }

    public bool GetAcquiredSkin(int skinIndex)
    {
        if (acquiredSkins.Count > skinIndex)
        {
            return acquiredSkins[skinIndex];
        }

        return false;
    }
}
