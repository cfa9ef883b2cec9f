/*
 * A collectable sock that gives the player a skin. Collect runs once: it switches the player to
 * skin sockIndex, plays the pickup animation and sound, enters cinematic mode, and shows the sock
 * popup with its own music and FMOD snapshot. It also triggers an achievement and records the sock
 * in the stats. PopUpStopped, called when the popup ends, reverts those audio changes and may open
 * a dialog. As an active object, the sock is shown or hidden by room, and Show activates it only
 * while the save file lacks the matching skin.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using FMOD.Studio;
using FMODUnity;
using Spine.Unity;
using UnityEngine;

public class Sock : MonoBehaviour, ICollectable, IActiveObject
{
    public int sockIndex = 1;

    public AnimationReferenceAsset idleAnimation;
    public AnimationReferenceAsset collectedAnimation;

    [SerializeField] GameObject newSockPoster;
    [SerializeField] BubbleTextTrigger sockDialog;

    [Header("Audio")]
    [EventRef] public string pickupSound;
    [SerializeField] private StudioEventEmitter sockScreenAudioEvent;
    [SerializeField] private StudioEventEmitter sockScreenEndAudioEvent;

    SkeletonAnimation skeletonAnimation;
    SpriteRenderer sockLight;
    SkeletonChangeSkin playerChangeSkin;
    bool collected;
    bool saved;
    int lastSkin;

    Collider2D collider2d;
    ProCamera2DCinematics cinematics;
    EventInstance snapshot;

    string roomID;

    void Start()
    {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        collider2d = GetComponent<Collider2D>();
        sockLight = GetComponentInChildren<SpriteRenderer>();
        skeletonAnimation.state.SetAnimation(0, idleAnimation, true);
        cinematics = ProCamera2D.Instance.GetComponent<ProCamera2DCinematics>();
        playerChangeSkin = Player.Instance.GetComponentInChildren<SkeletonChangeSkin>();
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);

        // A sock skin is named "sock" followed by the index. If no such skin exists, the default
        // skin stays.
        string skinName = "sock" + sockIndex;
        if (skeletonAnimation.skeleton.Data.FindSkin(skinName) != null)
        {
            skeletonAnimation.skeleton.SetSkin(skinName);
            skeletonAnimation.skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.skeleton);
        }

        // Created once per sock and released in OnDestroy. It is started in Collect and stopped
        // with a fade-out in PopUpStopped.
        snapshot = RuntimeManager.CreateInstance("snapshot:/NewSock");
    }

    void OnDestroy()
    {
        snapshot.release();
    }

    public void Collect()
    {
        if (!collected)
        {
            GameManager.Instance.FindCollectable(this);
            // Remembered so that Spawn can put the previous skin back on the player.
            lastSkin = playerChangeSkin.GetCurrentSkinIndex();
            playerChangeSkin.SetSkin(sockIndex);
            skeletonAnimation.state.SetAnimation(0, collectedAnimation, false);
            AudioUtils.Play(pickupSound, transform.position);
            collected = true;
            // Disabling the collider, together with the collected flag, keeps the pickup from
            // triggering again.
            collider2d.enabled = false;

            if (newSockPoster != null)
            {
                // Places the poster at the player's position at the moment of collection.
                newSockPoster.transform.position = Player.Instance.GetPlayerPosition();
            }

            if (sockLight != null)
            {
                sockLight.gameObject.SetActive(false);
            }

            GameManager.Instance.SwitchToCinematicMode();

            Player.Instance.CollectSock();
            PopUpHandler.Instance.PlaySockPopup(Player.Instance.transform, this);
            sockScreenAudioEvent.Play();
            snapshot.start();
            MusicHandler.Instance.StopCurrentChapterSong(false);
            MusicHandler.Instance.PlaySockScreenSong();

            GamePlatformHandler.Instance.TriggerAchievement("ACH_COLLECT_SOCK" + sockIndex);

            Save();


        }
    }

    public void PopUpStopped()
    {
        // The dialog opens only if one is assigned and cutscenes are not skipped. While it is
        // open, the player cannot control movement.
        if (sockDialog != null && !GameOptions.Instance.GetSkipCutscenes())
        {
            sockDialog.gameObject.SetActive(true);
            Player.Instance.CanControlMovement(false);
        } 
        snapshot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        sockScreenAudioEvent.Stop();
        sockScreenEndAudioEvent.Play();
        MusicHandler.Instance.StopSockScreenSong();
        // Returns to the song for the current chapter after the sock screen song.
        MusicHandler.Instance.PlayChapterSong(GameManager.Instance.GetCurrentChapterIndex());
    }

    public void Save()
    {
        // The saved flag lets AddSock run at most once per instance.
        if (!saved)
        {
            saved = true;
            PlayerStatsHandler.Instance.AddSock(sockIndex);
            
        }
    }

    public void Spawn()
    {
        if (collected && !saved)
        {
            skeletonAnimation.state.SetAnimation(0, idleAnimation, true);
            playerChangeSkin.SetSkin(lastSkin);
            collected = false;
            collider2d.enabled = true;
            if (sockLight != null)
            {
                sockLight.gameObject.SetActive(true);
            }
        }
        else
        {
            // Any other state deactivates the sock, including one that was never collected.
            gameObject.SetActive(false);
        }
    }

    private void PlayParticles()
    {
      
    }

    public void Show(string roomID)
    {
        if (roomID == this.roomID)
        {
            // acquiredSkins is indexed by sockIndex, so sock and skin numbers match, and an owned
            // skin keeps the sock hidden.
            if (!PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[sockIndex])
            {
                gameObject.SetActive(true);
            }
            

        }
    }

    public void Hide(string roomID)
    {
        if (roomID != this.roomID)
        {
            gameObject.SetActive(false);
        }
    }

    public void RestartToStartPosition()
    {

    }
}
