// Stands in for the Unity engine: Input (fed by the host) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_previous = new HashSet<KeyCode>();
        internal static Vector2 s_pendingMouse;
        internal static Vector2 s_mouseDelta;
        internal static Vector3 s_mousePosition;

        internal static void Reset()
        {
            s_pending.Clear();
            s_held = new HashSet<KeyCode>();
            s_previous = new HashSet<KeyCode>();
            s_pendingMouse = s_mouseDelta = Vector2.zero;
            s_mousePosition = Vector3.zero;
        }

        /// <summary>Takes the host's input as this frame's.</summary>
        internal static void NextFrame()
        {
            s_previous = s_held;
            s_held = new HashSet<KeyCode>(s_pending);
            s_mouseDelta = s_pendingMouse;
            s_pendingMouse = Vector2.zero;
        }

        public static Vector3 mousePosition { get { return s_mousePosition; } }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_held.Contains(key) && !s_previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_held.Contains(key) && s_previous.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>The keys of a button in Unity's default input settings.</summary>
        private static KeyCode[] ButtonKeys(string buttonName)
        {
            switch (buttonName) {
                case "Fire1": return new[] { KeyCode.Mouse0, KeyCode.LeftControl };
                case "Fire2": return new[] { KeyCode.Mouse1, KeyCode.LeftAlt };
                case "Jump": return new[] { KeyCode.Space };
                // Unity's default input settings also define other buttons, such as Fire3, which
                // throw here instead of being read.
                default: throw new UnityException("Input Button " + buttonName + " is not setup.");
            }
        }

        public static bool GetButton(string buttonName) { return System.Array.Exists(ButtonKeys(buttonName), GetKey); }

        public static bool GetButtonDown(string buttonName)
        {
            return GetButton(buttonName) && !System.Array.Exists(ButtonKeys(buttonName), k => s_previous.Contains(k));
        }

        public static bool GetButtonUp(string buttonName)
        {
            return !GetButton(buttonName) && System.Array.Exists(ButtonKeys(buttonName), k => s_previous.Contains(k));
        }

        /// <summary>Keyboard axes are -1, 0 or 1 from their keys; the mouse axes are the host's motion this frame.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName) {
                // Unity moves the keyboard axes toward -1, 0 or 1 over several frames by the
                // axis's sensitivity and gravity, while this stub gives the final value in the
                // same frame.
                case "Horizontal": return KeyAxis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return KeyAxis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return s_mouseDelta.x;
                case "Mouse Y": return s_mouseDelta.y;
                default: return GetButton(axisName) ? 1f : 0f;
            }
        }

        private static float KeyAxis(KeyCode plus, KeyCode plusAlt, KeyCode minus, KeyCode minusAlt)
        {
            float value = 0f;
            if (GetKey(plus) || GetKey(plusAlt)) {
                value += 1f;
            }
            if (GetKey(minus) || GetKey(minusAlt)) {
                value -= 1f;
            }
            return value;
        }
    }
}
