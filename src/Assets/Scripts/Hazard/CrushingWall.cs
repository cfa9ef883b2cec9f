/*
 * Wall hazard that, once triggered, shakes the camera, plays its particles and audio, waits
 * waitTime and then slides downward at movingSpeed until it has covered moveDistance, carrying a
 * player who clings to it. It registers itself in GameManager.activeObjects and gets its room ID
 * from the parent Checkpoint; Show resets it when its own room is shown and Hide stops its
 * particles for any other room. The triggered flag lets Trigger act once until
 * RestartToStartPosition clears all movement state. The audio parameter "CrushingWallParameter" is
 * set to 0 on trigger, 0.5 once movement starts and 1 when the full distance is covered.
 */
using FMODUnity;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections.Generic;

public class CrushingWall : MonoBehaviour, IActiveObject, ITriggerObject
{
    [SerializeField]
    private float movingSpeed = 2f;

    [SerializeField]
    private float moveDistance = 12f;

    /// <summary>
    /// This delay is not serialized, so every wall waits the same 0.2 scaled seconds before moving.
    /// </summary>
    private float waitTime = 0.2f;

    /// <summary>
    /// When set, the wall triggers itself while the player is inside its trigger and touching a
    /// wall; otherwise only an outside call to Trigger starts it.
    /// </summary>
    [SerializeField]
    private bool triggerOnWall;

    [SerializeField]
    private List<ParticleSystem> particleSystems;

    [Header("Audio")]
    [SerializeField]
    private StudioEventEmitter audioEmitter;

    private bool triggered;
    private bool playerOnThisWall;

    private string levelIndex;

    private Vector3 startPos;
    private Vector3 lastPos;
    private Vector3 moveAmount;
    private float amountMoved = 0;
    private bool finished;
    private bool moving;

    private void Start()
    {
        startPos = transform.position;
        // This needs a Checkpoint on this object or a parent, or Start fails here.
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();

        GameManager.Instance.activeObjects.Add(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (moving)
        {
            Move();
            // The player is carried only while clinging (onWall and not grounded) inside this
            // wall's trigger. Move stores the position from before the step in lastPos, so the
            // difference is that frame's step. For example, speed 2 at a deltaTime of 0.02 gives
            // (0, -0.04, 0) with direction (0, -1).
            if (Player.Instance.controller.collisions.onWall && Player.Instance.controller.collisions.below == false && playerOnThisWall)
            {
                moveAmount = transform.position - lastPos;
                Player.Instance.controller.Move(moveAmount, CalculateDirection(moveAmount), false, false, false);
                // After the wall finishes, Move stops updating lastPos, so this reset makes later
                // carry steps zero.
                lastPos = transform.position;
                
            }
            
        }
    }

    private void Move()
    {
        // The check comes before the step, so the last frame can overshoot: at 11.99 moved with a
        // 0.04 step the wall ends at 12.03.
        if (amountMoved < moveDistance)
        {
            lastPos = transform.position;
            transform.position += movingSpeed * Vector3.down * Time.deltaTime;
            
            amountMoved += movingSpeed * Time.deltaTime;
        }
        else
        {
            // finished makes the stop effects run only once per reset.
            if (!finished)
            {
                StopParticles();
                if (audioEmitter != null)
                {
                    audioEmitter.SetParameter("CrushingWallParameter", 1);
                }
                finished = true;
            }
        }
    }

    /// <summary>
    /// Enter and Exit keep both this wall's flag and the player's crushing wall state in step.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnThisWall = true;
            Player.Instance.PlayerOnCrushingWall(true);
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (triggerOnWall)
        {
            if (collision.CompareTag("Player"))
            {
                if (Player.Instance.controller.collisions.onWall) {
                    
                    Trigger();
                }
                    
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnThisWall = false;
            Player.Instance.PlayerOnCrushingWall(false);
        }
    }

    private Vector2 CalculateDirection(Vector2 moveAmount)
    {
        float distance = moveAmount.magnitude;

        // Zero movement returns a zero vector rather than dividing by zero.
        return distance > 0 ? moveAmount / distance : Vector2.zero;
    }

    private void PlayParticles()
    {
        for (int i = 0; i < particleSystems.Count; i++)
        {
            particleSystems[i].Play();
        }
    }

    private void StopParticles()
    {
        for (int i = 0; i < particleSystems.Count; i++)
        {
            particleSystems[i].Stop();
        }
    }

    public void Show(string roomID)
    {
        if (roomID == levelIndex)
        {
            RestartToStartPosition();
        }
    }

    public void Hide(string roomID)
    {
        // Only rooms other than this wall's own stop its particles; its position is left as is.
        if(roomID != levelIndex)
        {
            StopParticles();
        }
    }

    public void RestartToStartPosition()
    {
        triggered = false;
        moving = false;
        playerOnThisWall = false;
        finished = false;
        transform.position = startPos;
        amountMoved = 0;
        StopParticles();
        // This cancels a pending WaitAndStartCrushing, so a reset during the delay cannot set
        // moving afterwards.
        StopAllCoroutines();

        if (audioEmitter != null)
        {
            if (audioEmitter.IsPlaying())
                audioEmitter.Stop();
        }
    }

    public void Trigger()
    {
        if (!triggered)
        {
            triggered = true;
            // Movement is measured from here, so the first carry step starts at the trigger
            // position.
            lastPos = transform.position;
            ProCamera2DShake.Instance.Shake("SmallExplosion");
            PlayParticles();
            if (audioEmitter != null)
            {
                audioEmitter.SetParameter("CrushingWallParameter", 0);
                audioEmitter.Play();
            }

            StartCoroutine(WaitAndStartCrushing());
        }
    }

    private System.Collections.IEnumerator WaitAndStartCrushing()
    {
        // WaitForSeconds uses scaled time, so a paused game also pauses the delay.
        yield return new WaitForSeconds(waitTime);
        ProCamera2DShake.Instance.Shake("SmallShake");
        moving = true;
        if (audioEmitter != null)
        {
            audioEmitter.SetParameter("CrushingWallParameter", 0.5f);
        }
    }

}
