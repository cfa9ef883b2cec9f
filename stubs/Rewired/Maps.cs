// Stand-in for Rewired: controller maps holding real element maps (defaults per controller), saved to PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        static int ids;
        internal ActionElementMap(int actionId) { id = ids++; this.actionId = actionId; }
        public int id { get; internal set; }
        public int actionId { get; }
        public string actionDescriptiveName => ReInput.Actions[actionId].descriptiveName;
        public ControllerElementType elementType { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public string elementIdentifierName { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public KeyCode keyCode { get; internal set; }
    }

    public class ControllerMap
    {
        /// <summary>
        /// Every joystick gets this one fixed element list, whose first six entries are axes,
        /// unlike Rewired, where elements follow each controller's hardware definition.
        /// </summary>
        internal static readonly string[] JoystickElements = { "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger",
            "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button", "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left" };
        const int JoystickAxes = 6;

        /// <summary>
        /// Default bindings come from this fixed table rather than from Rewired's editor-made input
        /// data: row 0 serves keyboards and row 1 every other controller, with one column per
        /// category.
        /// </summary>
        static readonly string[,] Defaults = {
            { "Move Horizontal=D+,A-;Move Vertical=W+,S-;Move Camera Horizontal=L+,J-;Move Camera Vertical=I+,K-;Jump=Space;Dash=X;Run=F;Stomp=C;Glide=V;WallGrab=Q;Interact=E;Suicide=R;Menu=Escape;Level Select=F1",
              "UIHorizontal=D+,A-;UIVertical=W+,S-;UISubmit=Return,Space;UICancel=Escape,Backspace;UIAction=F;UIAction2=G;UIMenu=Tab" },
            { "Move Horizontal=Left Stick X,D-Pad Right+,D-Pad Left-;Move Vertical=Left Stick Y,D-Pad Up+,D-Pad Down-;Move Camera Horizontal=Right Stick X;Move Camera Vertical=Right Stick Y;Jump=A;Stomp=B;Dash=X;Interact=Y;Glide=Left Shoulder;Run=Right Shoulder;WallGrab=Right Trigger;Suicide=Left Stick Button;Menu=Start;Level Select=Back",
              "UIHorizontal=Left Stick X,D-Pad Right+,D-Pad Left-;UIVertical=Left Stick Y,D-Pad Up+,D-Pad Down-;UISubmit=A;UICancel=B;UIAction=X;UIAction2=Y;UIMenu=Start" } };

        internal readonly List<ActionElementMap> list = new List<ActionElementMap>();
        internal Controller controller;
        public int categoryId { get; internal set; }
        public bool enabled { get; set; } = true;
        internal ControllerType controllerType => controller.type;
        internal int controllerId => controller.id;

        public ActionElementMap GetElementMap(int elementMapId) => list.FirstOrDefault(e => e.id == elementMapId);

        internal static ControllerMap Default(Controller c, int categoryId, bool enabled = true)
        {
            var map = new ControllerMap { controller = c, categoryId = categoryId, enabled = enabled };
            foreach (var entry in Defaults[c.type == ControllerType.Keyboard ? 0 : 1, categoryId].Split(';'))
            {
                var parts = entry.Split('=');
                var action = ReInput.Action(parts[0]);
                foreach (var e in parts[1].Split(','))
                {
                    bool signed = e.EndsWith("+") || e.EndsWith("-");
                    var aem = map.Element(action, signed ? e.Substring(0, e.Length - 1) : e);
                    if (aem == null) continue;
                    if (e.EndsWith("-")) aem.axisContribution = Pole.Negative;
                    map.list.Add(aem);
                }
            }
            return map;
        }

        // An element map binding action to the element (key name or joystick element name) of this map's controller.
        internal ActionElementMap Element(InputAction action, string element)
        {
            var aem = new ActionElementMap(action.id) { elementIdentifierName = element, elementType = ControllerElementType.Button };
            if (controllerType == ControllerType.Keyboard)
            {
                if (!Enum.TryParse(element, out KeyCode key)) return null;
                aem.keyCode = key;
                aem.elementIdentifierId = (int)key;
            }
            else
            {
                aem.elementIdentifierId = Array.IndexOf(JoystickElements, element);
                if (aem.elementIdentifierId < 0) return null;
                if (aem.elementIdentifierId < JoystickAxes)
                {
                    aem.elementType = ControllerElementType.Axis;
                    if (!action.isAxis) aem.axisRange = AxisRange.Positive;
                }
            }
            return aem;
        }
    }

    public class UserDataStore
    {
        static string Key(Player p, ControllerMap m) => "Rewired." + p.id + "." + m.controllerType + "." + ReInput.Categories[m.categoryId];

        public void Save()
        {
            foreach (var p in ReInput.players.all)
                foreach (var m in p.maps)
                    PlayerPrefs.SetString(Key(p, m), string.Join(";", m.list.Select(e =>
                        e.actionId + "," + e.elementIdentifierName + "," + (int)e.axisRange + "," + (int)e.axisContribution)));
            PlayerPrefs.Save();
        }

        public void Load()
        {
            foreach (var p in ReInput.players.all)
                foreach (var m in p.maps)
                {
                    if (!PlayerPrefs.HasKey(Key(p, m))) continue;
                    m.list.Clear();
                    foreach (var entry in PlayerPrefs.GetString(Key(p, m)).Split(';', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var f = entry.Split(',');
                        var aem = m.Element(ReInput.Actions[int.Parse(f[0])], f[1]);
                        if (aem == null) continue;
                        aem.axisRange = (AxisRange)int.Parse(f[2]);
                        aem.axisContribution = (Pole)int.Parse(f[3]);
                        m.list.Add(aem);
                    }
                }
        }
    }
}
