/*
 * PlaySound restarts the assigned FMOD event from the start, and does nothing if muteAudio is set
 * or no emitter is assigned.
 */
using UnityEngine;
using FMODUnity;

public class Spikeball : MonoBehaviour
{
    [SerializeField] private bool muteAudio;
    [SerializeField] private StudioEventEmitter audioEvent;

    public void PlaySound()
    {
        if(audioEvent != null && !muteAudio)
        {
            audioEvent.Stop();
            audioEvent.Play();
        } 
    }
}
