// The program: builds the persistent scene, feeds the controller input read from standard input, runs the loop at 60 frames
// per game second and prints what a player would see change (Debug.Log lines are printed by the host as they come).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Null until the first frame, so the first state seen is always printed.
    /// </summary>
    static GameManager.GameState? state;
    static readonly HashSet<Menu> openMenus = new HashSet<Menu>();
    static readonly Dictionary<Component, string> texts = new Dictionary<Component, string>();
    static GameObject selected;

    public static int Main()
    {
        GameScene.Build();
        // Input ends at the end of standard input or as soon as the game quits itself.
        for (string line; !Host.Engine.Quitted && (line = Console.ReadLine()) != null;) Step(line);
        // One more game second (60 frames) lets changes started by the last input show before
        // quitting.
        Step("wait 1");
        Host.Engine.Quit(); // as closing the window does
        return 0;
    }

    // One input line: `ACTION [VALUE [SECONDS]]` (a press, or a value held that long, one frame without SECONDS), `key NAME
    // [SECONDS]` (held that long, one frame without) or `wait SECONDS`. An input line runs one frame, a wait runs its seconds.
    public static void Step(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        float seconds = 1f / 60;
        // Up to two trailing numbers are values and the rest is the action, so `move 0.5 2` holds
        // move at 0.5 for 2 seconds and `a 1 2 3` is action `a 1`. Invariant culture keeps `0.5`
        // parsing the same in every locale.
        var numbers = words.Skip(1).Reverse().TakeWhile(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _)).Take(2)
            .Reverse().Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        string action = string.Join(" ", words.Take(words.Length - numbers.Length));
        // A `wait` with no number runs no frames.
        if (action == "wait") seconds = numbers.FirstOrDefault();
        else if (action.StartsWith("key ")) Host.Keys.Hold(Enum.Parse<KeyCode>(action.Substring(4), true), numbers.FirstOrDefault(1f / 60));
        else if (numbers.Length == 0) Host.Pad.Press(action);
        else Host.Pad.Hold(action, numbers[0], numbers.Length > 1 ? numbers[1] : 1f / 60);
        // The 1e-4 slack keeps float error from adding a frame: 1/60 × 60 runs one frame, and
        // `wait 0.5` runs 30.
        for (int i = (int)Math.Ceiling(seconds * 60 - 1e-4); i > 0 && !Host.Engine.Quitted; i--)
        {
            Host.Engine.Step();
            foreach (string change in Changes()) Console.WriteLine(change);
        }
    }

    // What changed on screen since the last call: the game state, each Menu that opened, the selected object, each visible UI
    // text and each input field's text.
    public static List<string> Changes()
    {
        var changes = new List<string>();
        var gm = GameManager.Instance;
        if (gm != null && state != gm.gameState) changes.Add("[state] " + (state = gm.gameState));
        GameObject now = UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject;
        // A change to no selection is remembered but not printed.
        if (now != selected && (selected = now) != null) changes.Add("[selected] " + now.name);
        // Closed or destroyed menus are forgotten first, so a menu that opens again is printed
        // again.
        openMenus.RemoveWhere(m => !m || !m.isActiveAndEnabled);
        foreach (Menu m in UnityEngine.Object.FindObjectsOfType<Menu>())
            if (m.isActiveAndEnabled && openMenus.Add(m)) changes.Add("[menu] " + m.name);
        foreach (TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            if (t.isActiveAndEnabled && t.text.Trim() != "" && (!texts.TryGetValue(t, out string was) || was != t.text))
                changes.Add("[text] " + t.name + ": " + (texts[t] = t.text));
        foreach (TMP_InputField f in UnityEngine.Object.FindObjectsOfType<TMP_InputField>())
            if (!texts.TryGetValue(f, out string was) || was != f.text) changes.Add("[text] " + f.name + ": " + (texts[f] = f.text));
        return changes;
    }
}
