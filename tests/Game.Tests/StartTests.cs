/*
 * Builds a fresh game scene and checks where it starts: after one second the start menu is active
 * in MAINMENU state, and feeding example.txt line by line to Program.Step moves from the start
 * menu to the main menu.
 */
using System;
using System.IO;
using Xunit;

[Collection("Host")]
public class StartTests
{
    public static void Build()
    {
        // A new temporary directory on each Build, so every test starts without save data from an
        // earlier one.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        Host.Engine.Reset();
        Host.Pad.Clear();
        GameScene.Build();
    }

    [Fact]
    public void StartsIntoTheStartMenu()
    {
        Build();
        Host.Engine.Run(1f);
        Assert.True(GameScene.StartMenu.gameObject.activeInHierarchy);
        Assert.Equal(GameManager.GameState.MAINMENU, GameManager.Instance.gameState);
    }

    [Fact]
    public void ExampleInputReachesTheMainMenu()
    {
        Build();
        foreach (string line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "example.txt"))) Program.Step(line);
        Assert.False(GameScene.StartMenu.gameObject.activeInHierarchy);
        Assert.True(GameScene.MainMenu.gameObject.activeInHierarchy);
    }
}
