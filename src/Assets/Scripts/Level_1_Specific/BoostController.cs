/*
 * Drives a rideable jetpack that the player grabs through a child BoostHandle. Once the player is
 * on the handle, it launches and flies in one of eight snapped directions steered by the move
 * stick. It burns fuel equal to the distance it travels and explodes when the fuel runs out.
 * Update runs the flight each frame while isMoving is set, and reads the handle's
 * PlayerOnBoostHandle state to choose the animation, steering, speed and wall checks. A Dash press
 * while riding starts a short burst that breaks DestroyableWall objects near the player, and Show,
 * Hide and Init reset or park the jetpack by the room ID of its parent Checkpoint.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using System.Collections;
using TMPro;
using UnityEngine;

public class BoostController : MonoBehaviour, IActiveObject
{
    [SerializeField]
    private bool killPlayerOnExplode = false;
    /// <summary>
    /// Flight speed in world units per second. Fuel is charged per unit travelled, so the default 8
    /// with maxFuel 20 gives 2.5 seconds of riding.
    /// </summary>
    [SerializeField]
    private float speed = 8f;
    /// <summary>
    /// Multiplier applied while the player is not on the handle, so 8 becomes 6 units per second
    /// with the default 0.75.
    /// </summary>
    [SerializeField]
    private float speedReduction = 0.75f;
    /// <summary>
    /// Largest change per second in the direction vector. Vector2.MoveTowards treats it as a
    /// straight-line step, not as an angle.
    /// </summary>
    [SerializeField]
    private float rotateSpeed = 5f;
    [SerializeField]
    private Transform jetPackIK;
    [SerializeField]
    private SkeletonAnimation skeletonAnimation;
    [SerializeField]
    private AnimationReferenceAsset idleAnimation;
    [SerializeField]
    private AnimationReferenceAsset actionAnimation;
    [SerializeField]
    private AnimationReferenceAsset movingAnimation;
    [SerializeField]
    private AnimationReferenceAsset explodeAnimation;
    [SerializeField]
    private ParticleSystem moveParticles;
    [SerializeField]
    private ParticleSystem sparksParticles;
    [SerializeField]
    private ParticleSystem explodeParticles;
    [SerializeField]
    private TextMeshPro fuelText;
    /// <summary>
    /// Fuel is measured in world units of distance travelled, not in time.
    /// </summary>
    [SerializeField]
    private float maxFuel = 20f;
    /// <summary>
    /// Initial flight direction. Start and Init also use this vector as the local offset of
    /// jetPackIK, so its length sets how far the IK target sits from the pivot.
    /// </summary>
    [SerializeField]
    private Vector2 startDir = new Vector2(0f, 1f);
    [SerializeField]
    private LayerMask collisionMask;
    [SerializeField]
    private float burstSpeed = 20f;
    [SerializeField]
    private float burstDuration = 0.25f;
    /// <summary>
    /// Update stops resetting movingSpeed once exploded is set, so this speed holds for the whole
    /// explosion.
    /// </summary>
    [SerializeField]
    private float explodeSpeed = 10f;
    [Header("Audio")]
    [SerializeField]
    private FMODUnity.StudioEventEmitter startMovingSoundEmitterOneShot;
    [SerializeField]
    private FMODUnity.StudioEventEmitter movingSoundEmitterLoop;
    [SerializeField]
    private FMODUnity.StudioEventEmitter explodeSoundEmitterOneShot;
    [SerializeField]
    private FMODUnity.StudioEventEmitter burstSoundEmitterOneShot;

    /// <summary>
    /// Set by Explode and cleared only by Init. It freezes steering, blocks bursts and keeps the
    /// explode speed.
    /// </summary>
    private bool exploded;
    /// <summary>
    /// Read by BoostHandle through CanGrab. It is false after an explosion, so the player cannot
    /// reattach.
    /// </summary>
    private bool canGrab;

    private bool isMoving;
    private Vector2 directionalInput;
    private Vector2 moveDirection;
    private Vector2 targetDirection;
    private Vector2 lastMoveDirection;
    /// <summary>
    /// Time.time at which the snapped target direction last changed; Init does not reset it.
    /// </summary>
    private float directionChangedTime;
    /// <summary>
    /// Guards OnTriggerStay2D so StartMoving runs only once until Init clears it.
    /// </summary>
    private bool movingStarted;

    private float currentFuel;

    private Vector2 startPosition;

    private float movingSpeed;

    /// <summary>
    /// True when a new burst may start. StartMoving and ContinueMoving set it, and it is set again
    /// when a burst ends.
    /// </summary>
    private bool burstReady;
    private bool isBursting;
    private float burstTime;

    private BoostHandle boostHandle;

    /// <summary>
    /// Room ID of the parent Checkpoint, compared against the IDs passed to Show and Hide.
    /// </summary>
    private string levelIndex;

    public float CurrentFuel
    {
        get { return currentFuel; }
        // Clamps to the range 0 to maxFuel: with maxFuel 20, 18 plus 5 stores 20 and a negative
        // value stores 0. Update subtracts from the field directly, so only writes through this
        // property are clamped.
        set
        {
            if (value < 0f)
            {
                currentFuel = 0f;
            }
            else if (value > maxFuel)
            {
                currentFuel = maxFuel;
            }
            else
            {
                currentFuel = value;
            }
        }
    }


    /// <summary>
    /// Caches the room ID and the child handle, registers with GameManager's activeObjects, and
    /// records the spawn position and directions that Init later restores.
    /// </summary>
    private void Start()
    {
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
        boostHandle = GetComponentInChildren<BoostHandle>();
        moveDirection = startDir;
        lastMoveDirection = moveDirection;
        targetDirection = startDir;
        startPosition = transform.position;
        jetPackIK.localPosition = moveDirection;
        canGrab = true;
        movingSpeed = speed;
    }

    /// <summary>
    /// Nothing moves until WaitAndMove or ContinueMoving sets isMoving. The steps run in a fixed
    /// order because each one feeds the next: animation, steering, base speed, burst override, then
    /// the move itself.
    /// </summary>
    void Update()
    {
        if (isMoving)
        {
            SetActionAnimation();
            SetMoveDirection();
            // After Explode, the explode speed is kept instead of being reset to the normal speed.
            if (!exploded)
            {
                movingSpeed = speed;
            }
            // Must come after the reset above, so that a running burst can raise movingSpeed to
            // burstSpeed for this frame.
            CheckBurst();
            Vector3 moveStep = SetMoveSpeed();
            var endPosition = transform.position + moveStep;
            var travelDistance = Vector3.Distance(endPosition, transform.position);
            // Fuel drops by the distance actually moved. A burst at 20 units per second for 0.25
            // seconds costs 5 fuel.
            currentFuel -= travelDistance;
            transform.position = endPosition;

            fuelText.text = currentFuel.ToString("0.0");
            if (currentFuel < 5f)
            {
                fuelText.color = Color.red;
            }

            // The exploded check stops Explode from starting again on later frames while the fuel
            // stays at or below zero.
            if (currentFuel <= 0f && !exploded)
            {
                Explode();
            }

            // Touching any wall while riding detaches the player from the handle.
            if (boostHandle.PlayerOnBoostHandle())
            {
                CheckPlayerCollisionOnWalls();
            }
        }
    }

    /// <summary>
    /// Uses moveDirection without normalising it, so while a turn is in progress and the vector is
    /// shorter than one, the jetpack also slows down.
    /// </summary>
    private Vector3 SetMoveSpeed()
    {
        if (boostHandle.PlayerOnBoostHandle())
        {
            return moveDirection * movingSpeed * Time.deltaTime;
        }
        else
        {
            return moveDirection * movingSpeed * speedReduction * Time.deltaTime;
        }
    }

    /// <summary>
    /// Compares against the current track entry, so a looping animation is only set when the riding
    /// state changes instead of restarting every frame.
    /// </summary>
    private void SetActionAnimation()
    {
        if (boostHandle.PlayerOnBoostHandle())
        {
            if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != actionAnimation.Animation)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, actionAnimation, true);
            }
        }
        else
        {
            if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != movingAnimation.Animation)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, movingAnimation, true);
            }
        }
    }

    /// <summary>
    /// Starts a burst on the frame Dash is pressed while riding with burstReady set. It then holds
    /// burstSpeed each frame until burstTime runs out, checking for breakable walls on the way.
    /// burstReady stays false for the whole burst, so pressing Dash again cannot restart it early.
    /// </summary>
    private void CheckBurst()
    {
        if (boostHandle.PlayerOnBoostHandle() && Player.Instance.playerInput.GetButtonDown("Dash") && burstReady)
        {
            isBursting = true;
            burstReady = false;
            burstTime = burstDuration;
            if (burstSoundEmitterOneShot != null)
            {
                burstSoundEmitterOneShot.Play();
            }
        }

        if (isBursting && !exploded)
        {
            if (burstTime > 0f)
            {
                movingSpeed = burstSpeed;
                burstTime -= Time.deltaTime;
                CheckDestroyableWallCollision();
            }
            else
            {
                isBursting = false;
                burstReady = true;
            }
        }
    }

    /// <summary>
    /// Casts 1.5-unit rays from the player's position along the signs of moveDirection's x and y,
    /// so a diagonal flight casts two rays and a straight one casts one. Any hit object with a
    /// DestroyableWall component is struck at the hit point with the value 1000.
    /// </summary>
    private void CheckDestroyableWallCollision()
    {
        if (moveDirection.x > 0f)
        {
            RaycastHit2D hitInfo = Physics2D.Raycast(Player.Instance.GetPlayerPosition(), Vector2.right, 1.5f, collisionMask);
            Debug.DrawRay(Player.Instance.GetPlayerPosition(), Vector2.right, Color.yellow);
            if (hitInfo)
            {
                DestroyableWall destroyableWall = hitInfo.transform.GetComponent<DestroyableWall>();
                if (destroyableWall != null)
                {
                    destroyableWall.HitDestroyableObject(hitInfo.point, 1000f);
                }
            }
        }
        else if (moveDirection.x < 0f)
        {
            RaycastHit2D hitInfo = Physics2D.Raycast(Player.Instance.GetPlayerPosition(), -Vector2.right, 1.5f, collisionMask);
            Debug.DrawRay(Player.Instance.GetPlayerPosition(), -Vector2.right, Color.yellow);
            if (hitInfo)
            {
                DestroyableWall destroyableWall = hitInfo.transform.GetComponent<DestroyableWall>();
                if (destroyableWall != null)
                {
                    destroyableWall.HitDestroyableObject(hitInfo.point, 1000f);
                }
            }
        }

        if (moveDirection.y > 0f)
        {
            RaycastHit2D hitInfo = Physics2D.Raycast(Player.Instance.GetPlayerPosition(), Vector2.up, 1.5f, collisionMask);
            Debug.DrawRay(Player.Instance.GetPlayerPosition(), Vector2.up, Color.yellow);
            if (hitInfo)
            {
                DestroyableWall destroyableWall = hitInfo.transform.GetComponent<DestroyableWall>();
                if (destroyableWall != null)
                {
                    destroyableWall.HitDestroyableObject(hitInfo.point, 1000f);
                }
            }
        }
        else if (moveDirection.y < 0f)
        {
            RaycastHit2D hitInfo = Physics2D.Raycast(Player.Instance.GetPlayerPosition(), -Vector2.up, 1.5f, collisionMask);
            Debug.DrawRay(Player.Instance.GetPlayerPosition(), -Vector2.up, Color.yellow);
            if (hitInfo)
            {
                DestroyableWall destroyableWall = hitInfo.transform.GetComponent<DestroyableWall>();
                if (destroyableWall != null)
                {
                    destroyableWall.HitDestroyableObject(hitInfo.point, 1000f);
                }
            }
        }
    }

    /// <summary>
    /// Contact on any side reported by the player's controller counts.
    /// </summary>
    private void CheckPlayerCollisionOnWalls()
    {
        if (Player.Instance.controller.collisions.above 
            || Player.Instance.controller.collisions.below 
            || Player.Instance.controller.collisions.left 
            || Player.Instance.controller.collisions.right)
        {
            boostHandle.StopBoostHandle();
        }
    }

    /// <summary>
    /// While riding, raw stick input past a 0.2 dead zone is snapped to eight directions, and
    /// moveDirection is walked toward that target. Otherwise the current direction is snapped as it
    /// is. In both cases the jetpack IK target and the move particles follow the result.
    /// </summary>
    private void SetMoveDirection()
    {
        float step = rotateSpeed * Time.deltaTime;

        if (boostHandle.PlayerOnBoostHandle() && !exploded)
        {
            directionalInput = new Vector2(Player.Instance.playerInput.GetAxisRaw("Move Horizontal"),
            Player.Instance.playerInput.GetAxisRaw("Move Vertical"));
            if (Mathf.Abs(directionalInput.x) > 0.2f || Mathf.Abs(directionalInput.y) > 0.2f)
            {
                targetDirection = ConvertInputTo8Directions(directionalInput.normalized);
                if (lastMoveDirection != targetDirection)
                {
                    directionChangedTime = Time.time;
                }
                lastMoveDirection = targetDirection;
            }
            else
            {
                // With the stick released, any turn still in progress is dropped and the direction
                // jumps to the last snapped target.
                moveDirection = lastMoveDirection;
            }

            // Example: turning from up (0, 1) to right (1, 0) covers about 1.41. With rotateSpeed
            // 5 at 60 frames per second each step is about 0.083, so the turn takes about 17
            // frames. It passes through (0.5, 0.5), whose length of 0.71 also slows the flight.
            moveDirection = Vector2.MoveTowards(moveDirection, targetDirection, step);
        }
        else
        {
            // Without a rider, or after exploding, an unfinished turn snaps to the nearest of the
            // eight directions and becomes unit length.
            moveDirection = ConvertInputTo8Directions(moveDirection.normalized);


        }

        jetPackIK.localPosition = moveDirection.normalized;
        // The move particles sit 1.25 units behind the jetpack, opposite the flight direction.
        moveParticles.transform.localPosition = moveDirection.normalized * -1.25f;
    }

    public float GetTimeOfLastDirectionChange()
    {
        return directionChangedTime;
    }

    /// <summary>
    /// SignedAngle(input, up) is 0 for up, +90 for right, -90 for left and ±180 for down. Up and
    /// the two sides get 60-degree sectors, the upper diagonals 30 degrees, and the lower diagonals
    /// and down 40 degrees. Example: input (0.6, 0.8) gives about 36.9 degrees, which falls inside
    /// 30 to 60, so the result is up-right. Exactly 30 resolves to up, and exactly 160 to down.
    /// </summary>
    private Vector2 ConvertInputTo8Directions(Vector2 input)
    {
        float angle = Vector2.SignedAngle(input, Vector2.up);

        if (angle < -60f && angle > -120f)
        {
            //Move Left
            return Vector2.left;
        }
        else if (angle >= -60f && angle < -30f)
        {
            //Move Up Left
            return new Vector2(-1, 1).normalized;
        }
        else if (angle <= -120f && angle > -160f)
        {
            //Move Down Left
            return new Vector2(-1, -1).normalized;
        }
        else if (angle > 60f && angle < 120f)
        {
            //Move Right
            return Vector2.right;
        }
        else if (angle <= 60f && angle > 30f)
        {
            //Move Up Right
            return new Vector2(1, 1).normalized;
        }
        else if (angle >= 120f && angle < 160f)
        {
            //Move Down Right
            return new Vector2(1, -1).normalized;
        }

        else if (angle >= -30f && angle <= 30)
        {
            //Move Up
            return Vector2.up;
        }
        else if (angle >= 160f || angle <= -160f)
        {
            //Move Down
            return Vector2.down;
        }

        // Every finite angle matches one of the branches above, so input comes back unchanged only
        // when no comparison holds.
        return input;
    }

    /// <summary>
    /// Arms the burst and starts the effects and sound at once, but flight only begins after the
    /// 0.25-second delay in WaitAndMove.
    /// </summary>
    private void StartMoving()
    {
        ProCamera2DShake.Instance.Shake("SmallExplosion");
        movingSpeed = speed;
        movingStarted = true;
        burstReady = true;
        moveParticles.Play();
        if (startMovingSoundEmitterOneShot != null)
        {
            startMovingSoundEmitterOneShot.Play();
        }
        if (movingSoundEmitterLoop != null)
        {
            movingSoundEmitterLoop.Play();
        }
        ProCamera2DShake.Instance.Shake(0);
        StartCoroutine(WaitAndMove(0.25f));
    }

    /// <summary>
    /// Unlike StartMoving, flight resumes on the same frame with no delay, shake or start sound.
    /// StopAllCoroutines first cancels any pending WaitAndMove or WaitAndExplode.
    /// </summary>
    private void ContinueMoving()
    {
        StopAllCoroutines();
        movingSpeed = speed;
        movingStarted = true;
        burstReady = true;
        moveParticles.Play();
        isMoving = true;
        fuelText.gameObject.SetActive(true);
        skeletonAnimation.AnimationState.SetAnimation(0, actionAnimation, true);
    }

    /// <summary>
    /// isMoving is set only after the wait, so Update does no movement and uses no fuel during the
    /// launch delay.
    /// </summary>
    IEnumerator WaitAndMove(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        isMoving = true;
        fuelText.gameObject.SetActive(true);
        ProCamera2DShake.Instance.Shake(0);
        skeletonAnimation.AnimationState.SetAnimation(0, actionAnimation, true);
    }

    /// <summary>
    /// Switches to the exploding state. The jetpack keeps flying at explodeSpeed in its snapped
    /// direction while the explode animation plays, grabbing is blocked, and the final blast waits
    /// for WaitAndExplode.
    /// </summary>
    private void Explode()
    {
        if (boostHandle.PlayerOnBoostHandle())
        {
            ProCamera2DShake.Instance.Shake("SmallExplosion");
        }
        movingSpeed = explodeSpeed;
        moveParticles.Stop();
        canGrab = false;
        exploded = true;
        fuelText.gameObject.SetActive(false);
        skeletonAnimation.AnimationState.SetAnimation(0, explodeAnimation, false);
        // Sparks are placed one unit behind the jetpack, opposite its direction.
        sparksParticles.transform.localPosition = moveDirection * -1f;
        sparksParticles.Play();
        if (movingSoundEmitterLoop != null)
        {
            movingSoundEmitterLoop.Stop();
        }
        if (explodeSoundEmitterOneShot != null)
        {
            explodeSoundEmitterOneShot.Play();
        }
        // The wait matches the explode animation's length, so the blast lines up with its end.
        StartCoroutine(WaitAndExplode(explodeAnimation.Animation.Duration));
    }

    IEnumerator WaitAndExplode(float waitForSeconds)
    {
        yield return new WaitForSeconds(waitForSeconds);
        isMoving = false;
        // The rider dies only if still on the handle when the blast fires and killPlayerOnExplode
        // is set. Either way, the handle is then released.
        if (boostHandle.PlayerOnBoostHandle() && killPlayerOnExplode)
        {
            Player.Instance.KillPlayer();
        }
        boostHandle.StopBoostHandle();
        ProCamera2DShake.Instance.Shake("SmallExplosion");
        explodeParticles.Play();
        skeletonAnimation.gameObject.SetActive(false);
    }

    private void StopParticles()
    {
        sparksParticles.Stop();
        moveParticles.Stop();
        explodeParticles.Stop();
    }

    /// <summary>
    /// Runs every physics step while the player overlaps. movingStarted limits the launch to the
    /// first step where the player is also on the handle.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (boostHandle.PlayerOnBoostHandle() && !movingStarted)
            {
                StartMoving();
            }
        }
    }

    public bool CanGrab()
    {
        return canGrab;
    }

    /// <summary>
    /// Goes through CurrentFuel, so the total is clamped to maxFuel. The fuel text is not refreshed
    /// until the next moving frame.
    /// </summary>
    public void AddFuel(float amount)
    {
        CurrentFuel += amount;
    }

    /// <summary>
    /// Returns the jetpack to its spawn state: cancels coroutines, effects and sounds, restores the
    /// skeleton and idle animation, refills the fuel, and resets position, direction and flags so
    /// StartMoving can run again on the next grab.
    /// </summary>
    private void Init()
    {
        StopAllCoroutines();
        StopParticles();
        if (movingSoundEmitterLoop != null)
        {
            movingSoundEmitterLoop.Stop();
        }
        if (explodeSoundEmitterOneShot != null)
        {
            explodeSoundEmitterOneShot.Stop();
        }
        skeletonAnimation.gameObject.SetActive(true);
        skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);
        currentFuel = maxFuel;
        transform.position = startPosition;
        isMoving = false;
        exploded = false;
        movingStarted = false;
        canGrab = true;
        moveDirection = startDir;
        targetDirection = startDir;
        lastMoveDirection = startDir;
        jetPackIK.localPosition = moveDirection;
        fuelText.gameObject.SetActive(false);
        fuelText.color = Color.green;
    }

    /// <summary>
    /// Only the jetpack whose room ID matches reactivates and resets; the others ignore the call.
    /// </summary>
    public void Show(string roomID)
    {
        if (roomID == levelIndex)
        {
            gameObject.SetActive(true);
            Init();
        }
    }

    /// <summary>
    /// If the player is riding when its room is left, the jetpack starts exploding. The object is
    /// then deactivated, which in Unity stops its coroutines, including the WaitAndExplode that
    /// Explode has just started.
    /// </summary>
    public void Hide(string roomID)
    {
        if (roomID != levelIndex)
        {
            if (boostHandle.PlayerOnBoostHandle())
            {
                Explode();
            }
            moveParticles.Stop();
            isMoving = false;
            gameObject.SetActive(false);
        }
    }

    public void RestartToStartPosition()
    {
        
    }
}
