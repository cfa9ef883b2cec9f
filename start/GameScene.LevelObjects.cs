// What the persistent scene holds for the level objects that move or launch the player.
using System.Linq;

public static partial class GameScene
{
    // A handle puts the player in ONWALLHANDLE: the wall slide holds the player there and jumps off, the dash starts from it.
    static void AddLevelObjects()
    {
        // Append keeps each ability's existing states; calling this twice would add ONWALLHANDLE
        // twice.
        foreach (PlayerAbility a in new PlayerAbility[] { Player.GetComponent<PlayerWallslide>(), Player.GetComponent<PlayerDash>() })
            a.CanInterrupt = a.CanInterrupt.Append(global::Player.PlayerState.ONWALLHANDLE).ToArray();
    }
}
