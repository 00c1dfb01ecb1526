// Stand-in for UnityEngine.Input (Unity engine): keys and mouse as set by the host for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private sealed class Button
        {
            public bool PendingHeld, PendingDown, PendingUp, Down, Up;
        }

        private static readonly Dictionary<KeyCode, Button> _keys = new Dictionary<KeyCode, Button>();
        private static readonly Dictionary<int, Button> _mouse = new Dictionary<int, Button>();
        private static Vector3 _mousePosition, _pendingMousePosition;

        public static Vector3 mousePosition => _mousePosition;

        public static bool GetKeyDown(KeyCode key) => _keys.TryGetValue(key, out var b) && b.Down;
        public static bool GetMouseButtonDown(int button) => _mouse.TryGetValue(button, out var b) && b.Down;
        public static bool GetMouseButtonUp(int button) => _mouse.TryGetValue(button, out var b) && b.Up;

        private static void Set<TKey>(Dictionary<TKey, Button> map, TKey key, bool down)
        {
            if (!map.TryGetValue(key, out var b)) map[key] = b = new Button();
            if (down && !b.PendingHeld) b.PendingDown = true;
            if (!down && b.PendingHeld) b.PendingUp = true;
            b.PendingHeld = down;
        }

        internal static void SetKey(KeyCode key, bool down) => Set(_keys, key, down);
        internal static void SetMouseButton(int button, bool down) => Set(_mouse, button, down);
        internal static void SetMousePosition(Vector3 position) => _pendingMousePosition = position;

        internal static void NextFrame()
        {
            _mousePosition = _pendingMousePosition;
            foreach (var b in _keys.Values) Next(b);
            foreach (var b in _mouse.Values) Next(b);
        }

        private static void Next(Button b)
        {
            b.Down = b.PendingDown;
            b.Up = b.PendingUp;
            b.PendingDown = b.PendingUp = false;
        }

        internal static void Reset()
        {
            _keys.Clear();
            _mouse.Clear();
            _mousePosition = _pendingMousePosition = Vector3.zero;
        }
    }
}
