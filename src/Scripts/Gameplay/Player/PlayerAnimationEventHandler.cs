/*
 * Listens to Spine events on every listed skeleton and reacts by event name. The kick build-up and
 * kick events drive one long-lived FMOD instance, moving its parameter from 0 to 1, and switch the
 * camera from constant shaking to a single shake. Any other name is matched against the events
 * table to play a one-shot sound, restart a particle, and optionally trigger shockwaves and camera
 * shake. The instance is created in Start and stopped and released in OnDestroy.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using FMOD.Studio;
using FMOD;

public class PlayerAnimationEventHandler : MonoBehaviour
{
    /// <summary>
    /// One row per Spine event name, listing the effects to fire when that event occurs.
    /// </summary>
    [System.Serializable]
    public class EventAudio
    {
        [SpineEvent("", "skeletonAnimation")]
        public string eventName;
        [FMODUnity.EventRef]
        public string eventSound;
        public PlayerParticleController.PlayerParticles particleEffect;

        public bool playShockwaveEffect;
        public int shockwaveEffectIndex;

        public bool playCameraShake;
        public bool playConstantCameraShake;
        /// <summary>
        /// Used by both shake options. playCameraShake takes precedence over
        /// playConstantCameraShake when both are set.
        /// </summary>
        public int cameraShakeIndex;
    }

    public SkeletonAnimation[] skeletonAnimations;
    public EventAudio[] events;

    [SpineEvent("", "skeletonAnimation")]
    public string playerKickBuildUp;
    [SpineEvent("", "skeletonAnimation")]
    public string playerKick;
    [FMODUnity.EventRef]
    public string playerKickEventSound;
    public string parameterName;
    [HideInInspector]
    public EventInstance playerKickAudioEvent;
    [HideInInspector]
    public ParameterInstance playerKickAudioEventParameter;

    private PlayerParticleController playerParticleController;

    void Start()
    {
        playerParticleController = GetComponent<PlayerParticleController>();
        // Created once and reused for every kick, unlike the one-shot sounds in the events table.
        // The parameter is looked up by parameterName.
        playerKickAudioEvent = FMODUnity.RuntimeManager.CreateInstance(playerKickEventSound);
        playerKickAudioEvent.getParameter(parameterName, out playerKickAudioEventParameter);

        for(int i = 0; i < skeletonAnimations.Length; i++)
        {
            // Every listed skeleton routes its events to the same handler.
            skeletonAnimations[i].AnimationState.Event += HandleEvent;

            skeletonAnimations[i].AnimationState.Start += delegate (TrackEntry trackEntry)
            {

            };

            skeletonAnimations[i].AnimationState.End += delegate (TrackEntry trackEntry)
            {

            };

        }

    }

    void OnDestroy()
    {
        // Stops the sound at once so it does not outlive this component, then releases the
        // instance.
        playerKickAudioEvent.stop(STOP_MODE.IMMEDIATE);
        playerKickAudioEvent.release();
    }

    void HandleEvent(TrackEntry trackEntry, Spine.Event e)
    {
        // The kick names are checked first and return early, so a matching row in events never
        // fires for them.
        if(e.Data.Name == playerKickBuildUp)
        {
            // The parameter is reset to 0 before starting. The kick event later sets it to 1 on
            // the same running instance instead of playing a new sound.
            playerKickAudioEventParameter.setValue(0);
            playerKickAudioEvent.start();

            ProCamera2DShake.Instance.ConstantShake();
            return;
        }

        if(e.Data.Name == playerKick)
        {
            playerKickAudioEventParameter.setValue(1);

            ScreenEffectController.Instance.PlayShockwaves(transform.position);

            // Ends the build-up's constant shake over 0.3 before playing shake index 2.
            ProCamera2DShake.Instance.StopConstantShaking(0.3f);
            ProCamera2DShake.Instance.Shake(2);
            return;
        }

        // No break, so every row with a matching name fires.
        for (int i = 0; i < events.Length; i++)
        {
            if (e.Data.Name == events[i].eventName)
            {
                FMODUnity.RuntimeManager.PlayOneShot(events[i].eventSound, transform.position);

                // Stopping before playing restarts the particle even if it is still running.
                playerParticleController.StopParticle(events[i].particleEffect);
                playerParticleController.PlayParticle(events[i].particleEffect);

                if (events[i].playShockwaveEffect)
                {
                    ScreenEffectController.Instance.PlayShockwaves(transform.position, events[i].shockwaveEffectIndex);
                }

                if (events[i].playCameraShake)
                {
                    ProCamera2DShake.Instance.StopConstantShaking(0.3f);
                    ProCamera2DShake.Instance.Shake(events[i].cameraShakeIndex);
                } else if (events[i].playConstantCameraShake)
                {
                    ProCamera2DShake.Instance.ConstantShake(events[i].cameraShakeIndex);
                }
            }
        }
    }

    

}
