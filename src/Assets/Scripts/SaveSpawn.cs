/*
 * Marks a checkpoint flag. While a living player stands in its trigger during gameplay, it hands
 * its spawn point, facing and timer flag to the parent Checkpoint, raises the flag, optionally
 * enables a blocking wall and optionally saves collectibles. The triggered field makes the raise
 * animation and sound play only on the first activation. SetFlagAnimationTriggered shows the
 * raised state without them.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using Spine.Unity;
using UnityEngine;

public class SaveSpawn : MonoBehaviour
{
    [SerializeField] private bool faceLeft;
    [SerializeField] private bool startLevelTimer = true;
    [SerializeField] private bool useInvisibleWall;
    [SerializeField] private bool saveCollectedCoins;
    [SerializeField] private GameObject invisibleWall;
    [SerializeField] private Transform spawnPos;
    [SerializeField] private StudioEventEmitter flagUpSound;

    private Checkpoint checkPoint;

    private SkeletonAnimation flagAnimation;

    private bool triggered;


    private void Start()
    {
        // checkPoint is assigned only here, so Trigger depends on Start having run.
        checkPoint = GetComponentInParent<Checkpoint>();
        flagAnimation = GetComponentInChildren<SkeletonAnimation>();

        // Without an explicit spawn point the flag's own transform is used.
        if (spawnPos == null)
        {
            spawnPos = transform;
        }

        if(invisibleWall != null)
        {
            invisibleWall.SetActive(false);
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if(GameManager.Instance.IsGameState(GameManager.GameState.GAME))
        {
            if (collision.CompareTag("Player") && !Player.Instance.IsPlayerState(Player.PlayerState.DIE))
            {
                // OnTriggerStay2D fires on every physics step of overlap, so Trigger and
                // SaveCollectibles repeat while the player stays inside; only the flag animation
                // is guarded.
                Trigger();

                if (saveCollectedCoins)
                {
                    GameManager.Instance.SaveCollectibles();
                }
            }
        }
    }

    public void Trigger()
    {
        checkPoint.OnTrigger(spawnPos, faceLeft, startLevelTimer);
        PlayAnimation();
        triggered = true;

        if (invisibleWall != null && useInvisibleWall)
        {
            invisibleWall.SetActive(true);
        }
    }

    public void SetFlagAnimationTriggered()
    {
        if(flagAnimation != null)
        {
            flagAnimation.AnimationState.SetAnimation(0, "Flag_Idl_Up", true);
            triggered = true;
        }
    }

    private void PlayAnimation()
    {
        if(!triggered)
        {
            if (flagAnimation != null)
            {
                // The transition plays once, then the looping idle-up animation is queued to
                // follow it with no delay.
                flagAnimation.AnimationState.SetAnimation(0, "Flag_Transition", false);
                flagAnimation.AnimationState.AddAnimation(0, "Flag_Idl_Up", true, 0f);

                if (flagUpSound != null)
                {
                    flagUpSound.Play();
                }
            }
        }
    }
}
