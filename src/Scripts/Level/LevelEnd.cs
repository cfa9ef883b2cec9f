/*
 * Handles the player reaching a level's end trigger. When the current death count is 10 or more,
 * it plays a celebration, a particle effect and a fanfare. It then resets the death count, stops
 * the level timer and may store the time for this level's index, which Start reads from a
 * Checkpoint on this object or a parent.
 */
using UnityEngine;

public class LevelEnd : MonoBehaviour
{
    [FMODUnity.EventRef]
    [SerializeField]
    private string fanfareSound;

    private int levelIndex;
    // Start is called before the first frame update
    private void Start()
    {
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomIndex();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            // Runs before ResetDeathCount so the check sees the death count from this attempt.
            CheckKillCount();
            PlayerStatsHandler.Instance.ResetDeathCount();

            PlayerStatsHandler.Instance.StopLevelTimer();
            float levelTime = PlayerStatsHandler.Instance.GetLevelTimer();

            // The time is saved only when GameManager's current room level is this end's level,
            // and a timer reading of zero is skipped.
            if (GameManager.Instance.GetCurrentRoomLevelIndex() == levelIndex && levelTime != 0)
            {
                PlayerStatsHandler.Instance.SetNewLevelTime(levelIndex, levelTime);
            }
        }
    }

    private void CheckKillCount()
    {
        if (PlayerStatsHandler.Instance.GetCurrentDeathCount() >= 10)
        {
            Player.Instance.Celebrate();
            ParticleController.Instance.PlayAtPosition(4, Player.Instance.GetPlayerPosition());
            PlayFanfare();
        }
    }

    private void PlayFanfare()
    {
        if (fanfareSound != "")
        {
            AudioUtils.Play(fanfareSound, gameObject);
        }
    }
}
