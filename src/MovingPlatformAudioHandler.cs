/*
 * Replays the moving-platform sound while the sibling PlatformController moves, more often as it
 * speeds up.
 */
using UnityEngine;

public class MovingPlatformAudioHandler : MonoBehaviour {

    [SerializeField] private FMODUnity.StudioEventEmitter movingPlatSoundEmitter;

    private PlatformController movingPlatform;
    private float audioRate;
    private float tempTime;

    private void Start() {
        movingPlatform = GetComponent<PlatformController>();
    }

    private void Update() {
        if (movingPlatform.IsMoving()) {
            // The interval is 1 / (2 × speed), so a speed of 2 plays the sound every 0.25 seconds.
            audioRate = 1 / (movingPlatform.GetCurrentMovingSpeed() * 2);

            if (tempTime >= audioRate) {
                movingPlatSoundEmitter.Play();
                tempTime = 0;
            }

            tempTime += Time.deltaTime;
        }
    }

}
