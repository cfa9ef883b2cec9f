// Small chapter levels for tests: registered as the chapter's scene, started as the chapter select does.
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public static class Levels
{
    // Registers chapter chapterIndex's scene (story "Chapter<n>", dark "DarkChapter<n>"): room "0", a level-start Checkpoint at
    // the origin with its SaveSpawn, a 40-wide Platform floor under the player's feet, and what addToRoom puts in the room.
    // Call after GameScene.Build(): it also adds room "0" to the chapter's camera rooms.
    public static void Chapter(int chapterIndex, Action<Transform> addToRoom = null, bool dark = false)
    {
        // The scene name is one-based while chapterIndex is zero-based: index 0 registers
        // "Chapter1", or "DarkChapter1" when dark.
        Host.Scenes.Register((dark ? "DarkChapter" : "Chapter") + (chapterIndex + 1), scene =>
        {
            var room = new GameObject("Room 0").AddComponent<Checkpoint>();
            var spawn = GameScene.Add<BoxCollider2D>("SaveSpawn", room.transform, typeof(SaveSpawn));
            spawn.isTrigger = true;
            spawn.size = new Vector2(1f, 2f);
            room.spawnPos = spawn.transform;
            var floor = GameScene.Add<BoxCollider2D>("Floor", room.transform);
            floor.gameObject.layer = LayerMask.NameToLayer("Platform");
            // Centred at y = -1 with height 1, the floor's top is at y = -0.5, so a player
            // standing on it is at y = 0.
            floor.transform.localPosition = new Vector3(0f, -1f, 0f);
            floor.size = new Vector2(40f, 1f);
            // Runs last, so addToRoom can find and change the "Floor" and "SaveSpawn" already in
            // the room.
            addToRoom?.Invoke(room.transform);
        });
        (dark ? GameScene.DarkChapterRooms : GameScene.ChapterRooms)[chapterIndex].Rooms.Add(new Room { ID = "0", Dimensions = new Rect(0f, 0f, 40f, 20f) });
    }

    // Starts the chapter from the running scene as a chapter select button does, and runs until the state is GAME (at most 10 s).
    public static void StartChapter(int chapterIndex, bool dark = false)
    {
        var gm = GameManager.Instance;
        gm.SetGameMode(dark ? GameManager.GameMode.DARKWORLD : GameManager.GameMode.STORY);
        gm.SetSelectedChapter(chapterIndex);
        if (dark) gm.StartSelectedDarkWorldChapter(); else gm.StartSelectedChapter();
        RunUntil(() => gm.IsGameState(GameManager.GameState.GAME), 10f);
    }

    // A Spine animation asset named as the art would name it.
    public static Spine.Unity.AnimationReferenceAsset Anim(string name)
    {
        var a = ScriptableObject.CreateInstance<Spine.Unity.AnimationReferenceAsset>();
        a.name = name;
        return a;
    }

    // Runs frames until the condition holds or the seconds are over; returns whether it held.
    public static bool RunUntil(Func<bool> done, float seconds)
    {
        // Counts 60 frames per second, so 10 s gives at most 600 steps. The condition is checked
        // before each step and once more at the end. Zero or negative seconds runs no frame and
        // only reports the condition.
        for (int i = (int)(seconds * 60); i > 0 && !done(); i--) Host.Engine.Step();
        return done();
    }
}
