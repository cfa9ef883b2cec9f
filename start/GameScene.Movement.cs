// The player's movement: the stomp's load curve, which PlayerStomp evaluates while the stomp loads (from hovering
// to the stomp's full speed).
using UnityEngine;

public static partial class GameScene
{
    static void AddMovement()
    {
        // A straight line from (0,0) to (1,1), so halfway through loading evaluates to half speed.
        Player.GetComponent<PlayerStomp>().StompLoadCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    }
}
