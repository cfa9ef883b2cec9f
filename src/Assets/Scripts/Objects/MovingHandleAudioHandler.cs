using UnityEngine;
using FMODUnity;

public class MovingHandleAudioHandler : MonoBehaviour
{
    [SerializeField] private StudioEventEmitter movingSoundEmitter;

    private MovingObject movingObject;

    // Start is called before the first frame update
    void Start()
    {
        movingObject = GetComponent<MovingObject>();
    }

    // Update is called once per frame
    void Update()
    {
        // Any nonzero velocity counts as moving. Checking IsPlaying first keeps the emitter from
        // restarting or re-stopping every frame.
        if(movingObject.GetVelocity() != Vector2.zero)
        {
            if (!movingSoundEmitter.IsPlaying())
            {
                movingSoundEmitter.Play();
            }
        }
        else if (movingSoundEmitter.IsPlaying()) movingSoundEmitter.Stop();
    }
}
