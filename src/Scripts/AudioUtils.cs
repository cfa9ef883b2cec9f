/*
 * Thin wrappers over FMOD's RuntimeManager that play a one-shot sound event at a world position or
 * attached to a GameObject, skipping null event paths.
 */
using UnityEngine;
using FMODUnity;

public static class AudioUtils
{
    public static void Play(string soundEvent, Vector3 position)
    {
        if (soundEvent != null)
        {
            RuntimeManager.PlayOneShot(soundEvent, position);
        }
    }

    public static void Play(string soundEvent, GameObject go)
    {
        if (soundEvent != null)
        {
            RuntimeManager.PlayOneShotAttached(soundEvent, go);
        }
    }

    public static void Stop(string soundEvent)
    {
        
    }
}
