using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[Collection("Host")]
public class MovementTests
{
    static void Box(string name, Vector2 center, Vector2 size)
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer("Platform") };
        go.transform.position = center;
        go.AddComponent<BoxCollider2D>().size = size;
    }

    [Fact]
    public void PlayerLandsOnFloorThenRunsIntoWall()
    {
        Host.Engine.Reset();
        Host.Pad.Clear();

        // The singletons Player.Update reads, left asleep: only their state is needed here.
        var managers = new GameObject("Managers");
        managers.SetActive(false);
        GameManager.Instance = managers.AddComponent<GameManager>();
        GameManager.Instance.gameState = GameManager.GameState.GAME;
        PlayerStatsHandler.Instance = managers.AddComponent<PlayerStatsHandler>();
        new GameObject("Camera").AddComponent<ProCamera2D>();

        Box("Floor", new Vector2(0, -1), new Vector2(20, 1)); // top at y = -0.5
        Box("Wall", new Vector2(3, 1), new Vector2(1, 4));    // left face at x = 2.5

        var go = new GameObject("Player") { tag = "Player" };
        go.SetActive(false);
        Player player = go.AddComponent<Player>(); // brings Controller2D and BoxCollider2D
        var settings = ScriptableObject.CreateInstance<PlayerMovementSettings>();
        settings.maxFallingVelocity = 1.5f; // a soft landing: no landing particles or shake
        player.playerMovement = settings;
        player.playerState = Player.PlayerState.FALLING;
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
        go.GetComponent<Controller2D>().collisionMask = LayerMask.GetMask("Platform");
        go.transform.position = new Vector3(0, 0.5f, 0);
        go.SetActive(true);

        Host.Engine.Run(1f);
        Assert.True(player.controller.collisions.below);
        Assert.Equal(0f, go.transform.position.y, 2);

        Host.Pad.Hold("Move Horizontal", 1f);
        Host.Engine.Run(1f);
        Host.Pad.Release("Move Horizontal");
        Assert.True(player.controller.collisions.right);
        Assert.True(player.controller.collisions.below);
        Assert.Equal(2.25f, go.transform.position.x, 2);
        Assert.Equal(0f, go.transform.position.y, 2);
    }
}
