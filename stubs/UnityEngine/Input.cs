// Stand-in for UnityEngine (legacy Input, KeyCode, Cursor): state set by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new(), down = new(), up = new();
        static float _dx, _dy, _scroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => new(0, _scroll);
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>
        /// Horizontal and Vertical return raw -1, 0 or 1 with no smoothing, unlike Unity, where
        /// GetAxis eases toward the target using the axis sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Mouse X" => _dx,
            "Mouse Y" => _dy,
            "Mouse ScrollWheel" => _scroll,
            "Horizontal" => Dir(KeyCode.D, KeyCode.RightArrow) - Dir(KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Dir(KeyCode.W, KeyCode.UpArrow) - Dir(KeyCode.S, KeyCode.DownArrow),
            _ => throw new System.ArgumentException($"Input Axis {axisName} is not setup.")
        };
        /// <summary>
        /// GetAxisRaw is the same value as GetAxis here.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        static float Dir(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void SetMousePosition(Vector3 p) => mousePosition = p;
        public static void SetMouseDelta(float x, float y) { _dx = x; _dy = y; }
        public static void SetScroll(float y) => _scroll = y;

        internal static void EndFrame() { down.Clear(); up.Clear(); _dx = _dy = _scroll = 0; }
        internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }
}
