// Host calls of the stand-in engine: what the Unity player does from outside the scripts (frames, input, pointer events, reset).
using System;
using System.IO;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        // Application.persistentDataPath and the folder of PlayerPrefs.
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn");

        // Application.platform: the machine's own unless the host sets another.
        public static RuntimePlatform Platform { get; set; } = MachinePlatform();

        private static RuntimePlatform MachinePlatform()
            => OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        // Destroys every object (OnDisable/OnDestroy run), DontDestroyOnLoad ones too, and resets scene, time and input.
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Screen.SetResolution(1920, 1080, true);
            Random.InitState(0);
            QuitRequested = false;
            Platform = MachinePlatform();
        }

        // One frame: input, pending Starts, Update, coroutines, LateUpdate, OnGUI, WaitForEndOfFrame, destroys, scene loads.
        public static void Frame(float deltaTime = 0.02f) => Engine.Frame(deltaTime);

        // Frames of deltaTime until seconds of unscaled time have passed.
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-3);
            for (int i = 0; i < frames; i++) Engine.Frame(deltaTime);
        }

        // Input for the next frame.
        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void SetMouseButton(int button, bool down) => Input.SetMouseButton(button, down);
        public static void SetMousePosition(Vector3 p) => Input.SetMousePosition(p);

        // Pointer events as the EventSystem sends them: enter/exit to the target and its parents, down/up/click
        // to the first object up the hierarchy that handles them. Button 0 left, 1 right, 2 middle.
        public static void PointerEnter(GameObject target, int button = 0)
        {
            var data = EventData(button);
            for (var t = target.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }

        public static void PointerExit(GameObject target, int button = 0)
        {
            var data = EventData(button);
            for (var t = target.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
        }

        public static void PointerDown(GameObject target, int button = 0)
            => ExecuteEvents.ExecuteHierarchy(target, EventData(button), ExecuteEvents.pointerDownHandler);

        public static void PointerUp(GameObject target, int button = 0)
            => ExecuteEvents.ExecuteHierarchy(target, EventData(button), ExecuteEvents.pointerUpHandler);

        public static void Click(GameObject target, int button = 0)
            => ExecuteEvents.ExecuteHierarchy(target, EventData(button), ExecuteEvents.pointerClickHandler);

        private static PointerEventData EventData(int button)
            => new PointerEventData { button = (PointerEventData.InputButton)button, position = Input.mousePosition };

        // OnMouseEnter/OnMouseOver/OnMouseExit/OnMouseUp/OnMouseDown to the target's scripts (an active object).
        public static void SendMouse(GameObject target, string message)
        {
            if (!target || !target.activeInHierarchy) return;
            foreach (var c in target._components.ToArray())
                if (!c._destroyed) Engine.Send(c, message);
        }
    }
}
