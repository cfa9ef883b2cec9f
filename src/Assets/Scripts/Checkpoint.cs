/*
 * Marks a room checkpoint: its respawn transform, level index, optional display name and any extra
 * rooms it opens. Level-start checkpoints register with GameManager in Start. OnTrigger saves
 * collectibles once. If the caller passes this checkpoint's own spawn transform, it also writes
 * chapter stats and saves the game once until Reset. Every call then makes this the player's
 * checkpoint and records the current spawn transform, which ExtraSaveSpawn can move elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Checkpoint : MonoBehaviour
{
    public bool isSavepoint = true;
    public bool isLevelStart = true;
    public Transform spawnPos;

    [SerializeField] private int levelIndex;
    public string roomName;
    [SerializeField] private bool isExtraRoom;
    [SerializeField] private List<ActiveRoom> roomsToOpen;
    [SerializeField] private int maxCoinsAmount;
    [SerializeField] private BubbleTextTrigger checkpointText;
    [SerializeField] private bool isChapterEnd;
    /// <summary>
    /// Starts as spawnPos and can later point at an ExtraSaveSpawn transform.
    /// </summary>
    private Transform currentSpawnPos;

    /// <summary>
    /// triggered gates the whole one-time block in OnTrigger. saved gates only the stat write and
    /// save, and Reset clears it.
    /// </summary>
    private bool triggered;
    private bool saved;

    private void Start()
    {
        if (isLevelStart)
        {
            GameManager.Instance.levelStartPoints.Add(this);
        }

        currentSpawnPos = spawnPos;
    }

    public int GetRoomIndex()
    {
        return levelIndex;
    }

    public string GetRoomID()
    {
        // The level index as text, for example 12 gives "12". ActiveObject and ExtraSaveSpawn
        // compare room IDs against this string.
        return levelIndex.ToString();
    }

    public string GetLevelName()
    {
        if(roomName != "")
        {
            return roomName;
        }
        return levelIndex.ToString();
    }

    public void SetExtraRoomsActive(bool isActive)
    {
        // A null list is skipped, otherwise every listed room gets the same flag.
        if(roomsToOpen != null)
        {
            for (int i = 0; i < roomsToOpen.Count; i++)
            {
                roomsToOpen[i].SetRoomActive(isActive);
            }
        }
    }

    public bool IsExtraRoom()
    {
        return isExtraRoom;
    }

    public void OnTrigger(Transform spawnPos, bool faceLeft, bool startTimer = true)
    {
        if (!triggered)
        {
            GameManager.Instance.SaveCollectibles();

            if(isChapterEnd)
            {
                MusicHandler.Instance.SetChapterSongParameter(GameManager.Instance.GetCurrentChapterIndex(), "victory", 1f);
            }

            // A transform other than this checkpoint's own spawnPos, such as the debug
            // teleporter's, skips saving but still sets the checkpoint below.
            if (isSavepoint && !saved && this.spawnPos == spawnPos)
            {
                PlayerStatsHandler.Instance.SetNewSavePosition(spawnPos.position);

                // Stats go to chapterDatas in story mode and to darkChapterDatas in dark-world
                // mode, indexed by the current chapter. Any other mode writes no stats but still
                // saves the game.
                if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
                {
                    PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[GameManager.Instance.GetCurrentChapterIndex()].SaveChapterStats(spawnPos.position,
                    PlayerStatsHandler.Instance.GetCurrentChapterTime(), PlayerStatsHandler.Instance.GetCoinsCollected(), PlayerStatsHandler.Instance.GetCurrentChapterDeathCount(),
                    PlayerStatsHandler.Instance.GetCurrentChapterTotalDeathCount(), maxCoinsAmount);
                }
                else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
                {
                    PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[GameManager.Instance.GetCurrentChapterIndex()].SaveChapterStats(spawnPos.position,
                    PlayerStatsHandler.Instance.GetCurrentChapterTime(), PlayerStatsHandler.Instance.GetCoinsCollected(), PlayerStatsHandler.Instance.GetCurrentChapterDeathCount(),
                    PlayerStatsHandler.Instance.GetCurrentChapterTotalDeathCount(), maxCoinsAmount);
                }
                
                if(checkpointText != null)
                {
                    checkpointText.StartDialog();
                }

                PlayerDataHandler.Instance.SaveGame();
                saved = true;
            }

            triggered = true;
        }

        if (startTimer)
        {
            PlayerStatsHandler.Instance.StartLevelTimer();
        }

        Player.Instance.SetCheckPoint(this, faceLeft);
        currentSpawnPos = spawnPos;
    }

    /// <summary>
    /// Marks the checkpoint as reached without saving, shows its flag as already raised and sets it
    /// on the player with faceLeft false.
    /// </summary>
    public void SetTriggered()
    {
        triggered = true;
        spawnPos.GetComponent<SaveSpawn>().SetFlagAnimationTriggered();
        Player.Instance.SetCheckPoint(this, false);
    }

    public bool IsCurrentSpawnPos(Transform spawnPos)
    {
        return currentSpawnPos == spawnPos;
    }

    public void SetCurrentSpawnPos(Transform spawnPos)
    {
        currentSpawnPos = spawnPos;
    }

    public void ResetSpawnPos()
    {
        currentSpawnPos = spawnPos;
    }

    public Transform GetCurrentSpawnPos()
    {
        return currentSpawnPos;
    }

    /// <summary>
    /// Only saved is cleared here. While triggered stays true, OnTrigger still skips its save
    /// block.
    /// </summary>
    public void Reset()
    {
        saved = false;
    }
}
