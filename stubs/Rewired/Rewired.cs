// Stand-in for Rewired: players, controllers and map categories; action states come from Host.Pad and, through the enabled keyboard maps, Host.Keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }
    public enum AxisRange { Full, Positive, Negative }
    public enum Pole { Positive, Negative }
    public enum ControllerElementType { Axis, Button }

    public class InputAction
    {
        internal InputAction(int id, string name, int categoryId, bool axis) { this.id = id; this.name = name; this.categoryId = categoryId; isAxis = axis; }
        public int id { get; }
        public string name { get; }
        public string descriptiveName => name;
        public int categoryId { get; }
        internal bool isAxis;
    }

    public class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }
    }

    public class Keyboard : Controller { }

    public class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; internal set; }
        readonly float[] level = new float[2], until = new float[2];
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex > 1) return;
            level[motorIndex] = motorLevel;
            until[motorIndex] = duration > 0 ? UnityEngine.Time.unscaledTime + duration : float.PositiveInfinity;
        }
        public void StopVibration() { level[0] = level[1] = 0f; }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(Controller c) { controllerId = c.id; controllerType = c.type; name = c.name; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
        public string name { get; }
    }

    public static class ReInput
    {
        internal static readonly string[] Categories = { "Default", "UI" };
        internal static readonly List<InputAction> Actions = "Move Horizontal*,Move Vertical*,Move Camera Horizontal*,Move Camera Vertical*,Jump,Dash,Run,Stomp,Glide,WallGrab,Interact,Suicide,Menu,Level Select,UIHorizontal*,UISubmit,UICancel,UIAction,UIAction2,UIMenu,UIVertical*"
            .Split(',').Select((a, i) => new InputAction(i, a.TrimEnd('*'), a.StartsWith("UI") ? 1 : 0, a.EndsWith("*"))).ToList();
        internal static readonly Keyboard keyboard = new Keyboard { id = 0, name = "Keyboard", type = ControllerType.Keyboard };
        internal static Joystick joystick;
        internal static Controller lastActive = keyboard;
        static int joystickIds;

        internal static InputAction Action(string name) => Actions.FirstOrDefault(a => a.name == name);

        public static bool isReady => true;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static UserDataStore userDataStore { get; } = new UserDataStore();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        internal static Joystick Connect(string name, Guid guid)
        {
            Disconnect();
            joystick = new Joystick { id = joystickIds++, name = name, type = ControllerType.Joystick, hardwareTypeGuid = guid };
            lastActive = joystick;
            foreach (var p in players.all) p.AddMaps(joystick);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
            return joystick;
        }

        internal static void Disconnect()
        {
            var j = joystick;
            if (j == null) return;
            joystick = null;
            lastActive = keyboard;
            foreach (var p in players.all) p.maps.RemoveAll(m => m.controller == j);
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(j));
        }

        public class PlayerHelper
        {
            internal readonly List<Player> all = new List<Player> { new Player(0, "Player0") };
            public Player GetPlayer(int playerId) => playerId >= 0 && playerId < all.Count ? all[playerId] : null;
            public Player GetPlayer(string name) => all.FirstOrDefault(p => p.name == name);
        }
    }

    public class Player
    {
        internal readonly List<ControllerMap> maps = new List<ControllerMap>();

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
            AddMaps(ReInput.keyboard);
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        internal void AddMaps(Controller c)
        {
            for (int cat = 0; cat < ReInput.Categories.Length; cat++)
            {
                var m = ControllerMap.Default(c, cat);
                m.enabled = CategoryEnabled(cat);
                maps.Add(m);
            }
        }

        internal bool CategoryEnabled(int cat) => !maps.Any(m => m.categoryId == cat) || maps.Any(m => m.categoryId == cat && m.enabled);

        bool Active(string action)
        {
            var a = ReInput.Action(action);
            return a == null || CategoryEnabled(a.categoryId);
        }

        // The action's value this frame or the last: Host.Pad's, else the keys held through the enabled keyboard maps (-1 to 1).
        float Value(string actionName, bool last)
        {
            float pad = !Active(actionName) ? 0f : last ? Host.Pad.Previous(actionName) : Host.Pad.Value(actionName);
            var a = ReInput.Action(actionName);
            if (pad != 0f || a == null) return pad;
            return Math.Clamp(maps.Where(m => m.enabled && m.controller == ReInput.keyboard).SelectMany(m => m.list)
                .Where(e => e.actionId == a.id && (last ? Host.Keys.before.Contains(e.keyCode) : Host.Keys.held.ContainsKey(e.keyCode)))
                .Sum(e => e.axisContribution == Pole.Negative ? -1f : 1f), -1f, 1f);
        }

        public bool GetButton(string actionName) => Value(actionName, false) != 0f;
        public bool GetButtonDown(string actionName) => Value(actionName, false) != 0f && Value(actionName, true) == 0f;
        public bool GetButtonUp(string actionName) => Value(actionName, false) == 0f && Value(actionName, true) != 0f;
        public float GetAxis(string actionName) => Value(actionName, false);
        public float GetAxisRaw(string actionName) => GetAxis(actionName);

        public void SetVibration(int motorIndex, float motorLevel, float duration) => ReInput.joystick?.SetVibration(motorIndex, motorLevel, duration);
        public void StopVibration() => ReInput.joystick?.StopVibration();

        public class ControllerHelper
        {
            internal ControllerHelper(Player p) { maps = new MapHelper(p); }
            public MapHelper maps { get; }

            public Controller GetLastActiveController() => ReInput.lastActive;

            public Controller GetLastActiveController(ControllerType controllerType) =>
                controllerType == ControllerType.Keyboard ? ReInput.keyboard : controllerType == ControllerType.Joystick ? ReInput.joystick : null;

            public class MapHelper
            {
                readonly Player player;
                internal MapHelper(Player p) { player = p; }

                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName) =>
                    player.maps.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controllerId
                        && ReInput.Categories[m.categoryId] == categoryName && layoutName == "Default");

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    foreach (var m in player.maps)
                        if (ReInput.Categories[m.categoryId] == categoryName) m.enabled = state;
                }

                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    var c = controllerType == ControllerType.Keyboard ? ReInput.keyboard : controllerType == ControllerType.Joystick ? (Controller)ReInput.joystick : null;
                    if (c == null) return;
                    for (int i = 0; i < player.maps.Count; i++)
                        if (player.maps[i].controller == c)
                            player.maps[i] = ControllerMap.Default(c, player.maps[i].categoryId, player.maps[i].enabled);
                }

                IEnumerable<ActionElementMap> WithAction(Controller controller, string actionName, bool skipDisabledMaps)
                {
                    var a = ReInput.Action(actionName);
                    if (controller == null || a == null) return Enumerable.Empty<ActionElementMap>();
                    return player.maps.Where(m => m.controller == controller && (m.enabled || !skipDisabledMaps))
                        .SelectMany(m => m.list).Where(e => e.actionId == a.id);
                }

                public ActionElementMap GetFirstElementMapWithAction(Controller controller, string actionName, bool skipDisabledMaps) =>
                    WithAction(controller, actionName, skipDisabledMaps).FirstOrDefault();

                public ActionElementMap GetFirstAxisMapWithAction(Controller controller, string actionName, bool skipDisabledMaps) =>
                    WithAction(controller, actionName, skipDisabledMaps).FirstOrDefault(e => e.elementType == ControllerElementType.Axis);

                public int GetButtonMapsWithAction(Controller controller, string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
                {
                    results.Clear();
                    results.AddRange(WithAction(controller, actionName, skipDisabledMaps).Where(e => e.elementType == ControllerElementType.Button));
                    return results.Count;
                }
            }
        }
    }
}
