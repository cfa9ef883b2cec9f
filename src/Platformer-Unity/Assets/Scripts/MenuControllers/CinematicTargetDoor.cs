/*
 * A cinematic target whose OpenDoor method only writes a log message.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CinematicTargetDoor : CinematicTarget
{
    public void OpenDoor()
    {
        Debug.Log("Open Door");
    }
}
