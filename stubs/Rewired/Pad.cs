// Stand-in for Rewired's hardware: Host.Pad feeds action states (press, hold, release) and plugs a joystick in or out.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Host
{
    public static class Pad
    {
        class State { public float cur, prev, held, left; public bool holding, press; }
        static readonly Dictionary<string, State> states = new Dictionary<string, State>();

        static Pad() { Engine.BeforeFrame += Advance; }

        static State Get(string action)
        {
            if (!states.TryGetValue(action, out var s)) states[action] = s = new State();
            if (Rewired.ReInput.joystick != null) Rewired.ReInput.lastActive = Rewired.ReInput.joystick;
            return s;
        }

        public static void Press(string action) => Get(action).press = true;

        public static void Hold(string action, float value = 1f, float seconds = float.PositiveInfinity)
        {
            var s = Get(action);
            s.holding = true;
            s.held = value;
            s.left = seconds;
        }

        public static void Release(string action)
        {
            if (!states.TryGetValue(action, out var s)) return;
            s.holding = false;
            s.held = 0f;
        }

        // Releases every action and enables every map category again, as at the start of a run.
        public static void Clear()
        {
            states.Clear();
            foreach (var m in Rewired.ReInput.players.all.SelectMany(p => p.maps)) m.enabled = true;
        }

        public static Rewired.Joystick ConnectJoystick(string name = "Gamepad", string hardwareTypeGuid = null) =>
            Rewired.ReInput.Connect(name, hardwareTypeGuid == null ? Guid.Empty : new Guid(hardwareTypeGuid));

        public static void DisconnectJoystick() => Rewired.ReInput.Disconnect();

        internal static float Value(string action) => states.TryGetValue(action, out var s) ? s.cur : 0f;
        internal static float Previous(string action) => states.TryGetValue(action, out var s) ? s.prev : 0f;
        internal static IEnumerable<string> Pressed() => states.Where(kv => kv.Value.cur != 0f && kv.Value.prev == 0f).Select(kv => kv.Key).ToList();

        static void Advance()
        {
            float dt = UnityEngine.Time.unscaledDeltaTime;
            foreach (var s in states.Values)
            {
                s.prev = s.cur;
                s.cur = s.holding ? s.held : 0f;
                if (s.press && s.cur == 0f) s.cur = 1f;
                s.press = false;
                if (s.holding && (s.left -= dt) <= 1e-4f) { s.holding = false; s.held = 0f; }
            }
        }
    }
}
