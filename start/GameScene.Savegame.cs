// Save slots, the player's name input, the chapter start popup (Start or Continue) and the main menu's small parts.
using System.Linq;
using FMODUnity;
using I2.Loc;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
    public static Menu SaveSlotsMenu, ChapterStartMenu;

    static void AddSavegame()
    {
        Transform r = Root.transform, handler = r.Find("MenuHandler");
        var gm = r.Find("GameManager").GetComponent<GameManager>();
        var events = r.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();
        // Each menu is created inactive, so none of them shows until it is opened.
        Menu NewMenu(string name)
        {
            var m = Add<Menu>(name, handler);
            m.gameObject.SetActive(false);
            return m;
        }

        // The save-slot menu, opened from the main menu: selecting a slot shows its info and makes it current; choosing it starts
        // the story on a new save, else opens chapter select (the main menu's StartGameButton).
        SaveSlotsMenu = NewMenu("Save Slots");
        Transform s = SaveSlotsMenu.transform;
        var slots = SaveSlotsMenu.gameObject.AddComponent<SaveSlotsMenu>();
        Set(slots, "saveSlotAnimation", Add<SkeletonGraphic>("Slot Animation", s));
        Set(slots, "deleteButton", Add<Image>("Delete", s));
        Set(slots, "deleteButtonAudioEvent", s.gameObject.AddComponent<StudioEventEmitter>());
        // Each of these field names is also the name of its text object.
        foreach (string f in "saveFileName totalPercentage totalTime totalCoins totalDeath".Split(' ')) Set(slots, f, Text(f, s));
        Set(slots, "unlockedChapter", Add<Localize>("unlockedChapter", s, typeof(TextMeshProUGUI)));
        // There are twenty sock images, with a sprite list of the same length whose entries are
        // all null.
        Set(slots, "socks", Many(20, i => Add<Image>("Sock " + (i + 1), s)).ToList());
        Set(slots, "sockSprites", new Sprite[20].ToList());
        Set(slots, "newGameString", (LocalizedString)"New Game");
        var start = MainMenu.GetComponentInChildren<StartGameButton>(true);
        // There is one button per slot, at y 0, -1 and -2, and button i carries saveSlotIndex i.
        var slotButtons = Many(3, i =>
        {
            var b = At("Slot " + (i + 1), s, 0, -i).AddComponent<Button>();
            var slot = b.gameObject.AddComponent<SaveSlotButton>();
            Set(slot, "saveSlotIndex", i);
            Set(slot, "saveSlotMenu", slots);
            // This menu is closed first, and then StartGameButton picks between a new story and
            // chapter select.
            b.onClick.AddListener(() => { SaveSlotsMenu.CloseMenu(); start.ButtonPressed(); });
            return b;
        });
        // This button sits at y 1 on the main menu, above Start at y 0.
        var open = At("Save Slots", MainMenu.transform, 0, 1).AddComponent<Button>();
        open.onClick.AddListener(() => { MainMenu.CloseMenu(); SaveSlotsMenu.OpenMenu(); });
        // GetCurrentSaveSlot must return 0 to 2, because only three slot buttons exist to index.
        SaveSlotsMenu.OnOpen.AddListener(() => events.SetSelectedGameObject(slotButtons[PlayerDataHandler.Instance.GetCurrentSaveSlot()].gameObject));
        SaveSlotsMenu.OnCancelPress.AddListener(() => { SaveSlotsMenu.CloseMenu(); MenuHandler.Instance.OpenMainMenu(); });

        // The player's name, typed where the intro asks for it (UIHandler.OpenPlayerNameInput).
        var ui = r.Find("UI").GetComponent<UIHandler>();
        // The input button goes on the object that UIHandler holds as playerNameInput.
        Host.Scene.Get<GameObject>(ui, "playerNameInput").AddComponent<TextInputButton>();

        // The chapter start popup: a chapter button opens it with the chapter's title and Start, or Continue where it was saved.
        ChapterStartMenu = NewMenu("Chapter Start");
        Transform c = ChapterStartMenu.transform;
        var title = Make("Chapter Title", c, typeof(TextMeshProUGUI), typeof(LocalizedText)).AddComponent<ChapterTitle>();
        // Chapter index 0 reads the term "Menu/Chapters/CHAPTER 1", and so on up to Chapters.
        Set(title, "localizedChapterTitles", Many(Chapters, i => "Menu/Chapters/CHAPTER " + (i + 1)));
        var chapterStart = c.gameObject.AddComponent<StartChapterButton>();
        Button startButton = At("Start", c, 0, 0).AddComponent<Button>(), continueButton = At("Continue", c, 0, 1).AddComponent<Button>();
        Set(chapterStart, "eventSystem", events);
        Set(chapterStart, "startButton", startButton.gameObject);
        Set(chapterStart, "continueButton", continueButton.gameObject);
        startButton.onClick.AddListener(() => { ChapterStartMenu.CloseMenu(); chapterStart.StartChapter.Invoke(); });
        // Chapter 1 starts with a cutscene: its camera targets, the next on each submit once the first has held, then the chapter.
        var cutscene = Add<CinematicCutscene>("Chapter 1 Cutscene", Make("Cutscene", r).transform, typeof(SpriteRenderer));
        cutscene.GetComponent<SpriteRenderer>().enabled = false;
        // The targets sit at x 5, 10 and 15. The first holds for 1, and the others use a hold of
        // -1.
        Set(cutscene, "cinematicTargets", Many(3, i => new Com.LuisPedroFonseca.ProCamera2D.CinematicTarget { TargetTransform = At("Target " + (i + 1), cutscene.transform, 5 * (i + 1), 0).transform, EaseInDuration = 0.5f, HoldDuration = i == 0 ? 1f : -1f }));
        // Selected chapter 0 plays the cutscene first, and every other chapter starts at once.
        chapterStart.StartChapter.AddListener(() => { if (gm.GetSelectedChapter() == 0) cutscene.StartCinematic(); else gm.StartSelectedChapter(); });
        // Continue never plays the cutscene.
        continueButton.onClick.AddListener(() => { ChapterStartMenu.CloseMenu(); gm.ContinueSelectedChapter(); });
        // The title and the Continue button are refreshed on every open, because the selected
        // chapter changes between opens.
        ChapterStartMenu.OnOpen.AddListener(() => { title.SetChapterTitle(); chapterStart.SetContinueButton(); });
        ChapterStartMenu.OnCancelPress.AddListener(() => { ChapterStartMenu.CloseMenu(); MenuHandler.Instance.OpenChapterSelectMenu(); });
        // Passing true also reaches buttons under inactive objects.
        foreach (var b in ChapterSelectMenu.GetComponentsInChildren<SelectChapterButton>(true))
        {
            // This drops the listener that ChapterButton added, which closed the menu and started
            // the chapter, so a press now only opens this popup.
            b.onPress.RemoveAllListeners();
            b.onPress.AddListener(() => { ChapterSelectMenu.CloseMenu(); ChapterStartMenu.OpenMenu(); });
        }

        // The main menu's version text and store page button.
        Make("Version", MainMenu.transform, typeof(TextMeshProUGUI)).AddComponent<SetVersionText>();
        // The store page button sits at (3,0), right of Start.
        var steam = At("Steam Page", MainMenu.transform, 3, 0).AddComponent<Button>();
        steam.onClick.AddListener(steam.gameObject.AddComponent<SteamPageButton>().OpenSteamPage);
    }
}
