// Stand-in for UnityEngine Input: keyboard keys read from the state fed by Host.Keys.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// Only these keys exist in this stub, unlike Unity's KeyCode, which also has arrows, modifiers
    /// and mouse and joystick buttons.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.Keys.down.Contains(key);

        /// <summary>
        /// Built from the keys pressed this frame, with letters in lower case, so shifted and other
        /// typed characters never appear, unlike Unity.
        /// </summary>
        public static string inputString
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var k in Host.Keys.down)
                {
                    if (k >= KeyCode.A && k <= KeyCode.Z) sb.Append((char)k);
                    else if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) sb.Append((char)k);
                    else if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) sb.Append((char)('0' + (k - KeyCode.Keypad0)));
                    else if (k == KeyCode.Space) sb.Append(' ');
                    else if (k == KeyCode.Backspace) sb.Append('\b');
                    else if (k == KeyCode.Return) sb.Append('\n');
                }
                return sb.ToString();
            }
        }
    }
}

namespace Host
{
    public static class Keys
    {
        internal static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        internal static readonly List<KeyCode> down = new List<KeyCode>();
        internal static List<KeyCode> before = new List<KeyCode>(); // the keys held the frame before
        static readonly List<(KeyCode key, int frames)> queued = new List<(KeyCode, int)>();

        static Keys() { Engine.BeforeFrame += Advance; }

        public static void Press(KeyCode key) => queued.Add((key, 1));

        public static void Hold(KeyCode key, float seconds = float.PositiveInfinity) =>
            queued.Add((key, float.IsPositiveInfinity(seconds) ? int.MaxValue : System.Math.Max(1, (int)System.Math.Ceiling(seconds * 60f - 1e-3f))));

        public static void Release(KeyCode key) => queued.Add((key, 0));

        static void Advance()
        {
            before = new List<KeyCode>(held.Keys);
            foreach (var k in before)
            {
                int n = held[k];
                if (n != int.MaxValue) n--;
                if (n <= 0) held.Remove(k); else held[k] = n;
            }
            foreach (var (k, n) in queued)
                if (n == 0) held.Remove(k); else held[k] = n;
            down.Clear();
            foreach (var (k, n) in queued)
                if (held.ContainsKey(k) && !before.Contains(k) && !down.Contains(k)) down.Add(k);
            queued.Clear();
        }
    }
}
