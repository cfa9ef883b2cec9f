// The intro, prologue and ending parts of the persistent scene: the ending canvas's bubbles, "The End" text and its
// stats screen (EndingStats, one row per chapter), which a submit on it leaves for the main menu; the prologue's chapter slot
// (index 7, after the 7 chapters) in each per-chapter list of the scene (its scene "Chapter8"), started by the main menu's
// Prologue button (GameManager.StartPrologue); its stats are shown in the stats menu.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
    static void AddStory()
    {
        Transform canvas = Root.transform.Find("UI/Ending Canvas"), s = Root.transform.Find("UI/Ending Stats");
        var ending = canvas.GetComponent<EndingCanvasUI>();
        foreach (string who in new[] { "kid", "mom" })
        {
            GameObject bubble = Off(who + " Bubble", canvas);
            Set(ending, who + "Bubble", bubble);
            Set(ending, who + "Text", Add<I2.Loc.Localize>("Text", bubble.transform, typeof(TMPro.TextMeshProUGUI)));
        }
        // The "kid Bubble" name comes from the loop above, so "kid" must stay lowercase there.
        Set(ending, "kidBubbleAnimation", Add<Spine.Unity.SkeletonGraphic>("Kid Animation", canvas.Find("kid Bubble")));
        Set(ending, "theEndText", Off("The End", canvas));
        var stats = s.gameObject.AddComponent<EndingStats>();
        // These lists have one entry per chapter, Chapters in all, named "… 1" to "… 7".
        foreach (string f in "chapterBestTimeTexts chapterBestDeathsTexts chapterCoinsPercentageTexts".Split(' ')) Set(stats, f, Many(Chapters, i => Text(f + " " + (i + 1), s)).ToList());
        foreach (string f in "chapterChallengeStar1 chapterChallengeStar2 chapterChallengeStar3".Split(' ')) Set(stats, f, Many(Chapters, i => Add<Image>(f + " " + (i + 1), s)).ToList());
        Set(stats, "challengeStarCompleted", Pic("Star Completed"));
        Set(stats, "challengeStarNotCompleted", Pic("Star Not Completed"));

        Transform r = Root.transform, cam = Camera.transform;
        var gm = r.Find("GameManager").GetComponent<GameManager>();
        var loader = r.Find("SceneLoader").GetComponent<SceneLoader>();
        // Build filled these per-chapter arrays first, so each Plus puts the prologue at index
        // Chapters, which is 7. Its scene is "Chapter8".
        Plus(loader, "chapterScenes", Scene("Chapter" + (Chapters + 1)));
        var rooms = Add<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DRooms>("Prologue Rooms", cam);
        rooms.enabled = false;
        rooms.OnStartedTransition.AddListener(gm.StartRoomTransition);
        rooms.OnFinishedTransition.AddListener((a, b) => gm.StopRoomTransition());
        // The statics are replaced with the longer arrays, so they keep matching GameManager's
        // fields.
        ChapterRooms = Plus(gm, "chapterRooms", rooms);
        SpawnPositions = Plus(gm, "playerSpawnPositions", Add<ChapterStart>("Prologue Start", r));
        Plus(r.Find("MenuHandler").GetComponent<MenuHandler>(), "chapterSelectButtons", ChapterSelectMenu.transform.Find("Chapters/Chapter 1").gameObject); // after the prologue: Chapter 1
        // chapterIndex equals Chapters, so the prologue's data lines up with slot 7 in every other
        // list.
        Plus(gm.chapterInfo, "chapterInfos", new ChapterInfo.ChapterInfoData { name = "Prologue", chapterIndex = Chapters, challengeTime = 600f });
        // This list was built with ToList, so it can grow here.
        Host.Scene.Get<System.Collections.Generic.List<GameObject>>(loader.loadingScreen, "loadingScreens").Add(Off("Prologue Loading", loader.loadingScreen.transform));
        var music = r.Find("MusicHandler").GetComponent<MusicHandler>();
        // This gives event paths such as "event:/Prologue/chapterSongs".
        foreach (string f in "chapterSongs cinematicSongs chapterAmbiences".Split(' ')) Plus(music, f, "event:/Prologue/" + f);
        Plus(cam.GetComponent<ScreenEffectController>(), "smokeColors", Color.white);
        Plus(Player.GetComponentInChildren<SkeletonGhostColor>(true), "chapterColors", Color.white);
        // The main menu's Prologue button (left of Start), and the prologue's stats shown in the stats menu with the chapters'.
        At("Prologue", MainMenu.transform, -3, 0).AddComponent<Button>().onClick.AddListener(() => { MainMenu.CloseMenu(); gm.StartPrologue(); });
        StatsMenu.transform.Find("Prologue Stats").gameObject.SetActive(true);
    }
}
