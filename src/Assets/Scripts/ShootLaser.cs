/*
 * Drives a Laser through a timed on/off cycle. Update adds frame time to a counter, switches from
 * waiting to firing after waitTime and back after shootTime, and resets the counter at each
 * switch. The instance registers with the GameManager's active objects so that room changes can
 * reset it. Show and Hide compare the room ID of the parent Checkpoint: the cycle is re-armed in
 * its own room and paused elsewhere. When shoot is set, the timer is ignored.
 */
using UnityEngine;

public class ShootLaser : MonoBehaviour, IActiveObject
{
    public enum State{ WAIT, SHOOT };
    public State state;

    public float shootTime = 2;
    public float waitTime = 2;
    public float delayTime = 0;
    public bool shoot;

    bool isActive = true;

    Laser laser;
    float tempTime = 0;

    string levelIndex;


    void Start()
    {
        laser = GetComponent<Laser>();
        // Starting below zero delays the first shot. For example, delayTime 1 and waitTime 2 fire
        // the first shot 3 seconds in.
        tempTime -= delayTime;
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    void Update()
    {
        if(isActive)
        {
            if(shoot)
            {
                // Calls Shoot every frame, so StartLaser is called again each frame and the
                // counter stays at zero.
                Shoot();
            }
            else
            { 
                tempTime += Time.deltaTime;
                if(state == State.WAIT)
                {
                    if(tempTime >= waitTime)
                    {
                        Shoot();
                    }
                }
                else if(state == State.SHOOT)
                {
                    if(tempTime >= shootTime)
                    {
                        StopShooting();
                    }
                }
            }
            
        }
        
    }

    void Shoot()
    {
        state = State.SHOOT;
        laser.StartLaser();
        tempTime = 0;
    }

    void StopShooting()
    {
        state = State.WAIT;
        laser.StopLaser();
        tempTime = 0;
    }

    public void EnterRoom()
    {
        isActive = true;
    }

    public void Spawn()
    {
        // Spawn and Disable restore the same starting offset as Start, so the cycle restarts in
        // the wait state with the initial delay.
        tempTime = -delayTime;
        state = State.WAIT;
        isActive = true;
    }

    public void Disable()
    {
        isActive = false;
        tempTime = -delayTime;
        state = State.WAIT;
    }

    public void Show(string roomID)
    {
        if(levelIndex == roomID){
            Spawn();
        }
    }

    public void Hide(string roomID)
    {
        if(levelIndex != roomID)
        {
            Disable();
        }
    }

    public void RestartToStartPosition()
    {

    }
}
