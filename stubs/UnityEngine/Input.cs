// Stand-in for the engine's Input (Input, Touch, TouchPhase, KeyCode): there is no device, so no
// touch, key or mouse button is ever down. A test may put touches in Input.SimulatedTouches or keys
// in Input.SimulatedKeysDown for the frames it wants them seen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Host extras: what the missing device would report this frame.
        public static readonly List<Touch> SimulatedTouches = new List<Touch>();
        public static readonly HashSet<KeyCode> SimulatedKeysDown = new HashSet<KeyCode>();

        public static int touchCount { get { return SimulatedTouches.Count; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= SimulatedTouches.Count)
                throw new ArgumentException("Index out of bounds.");
            return SimulatedTouches[index];
        }

        public static bool GetKeyDown(KeyCode key) { return SimulatedKeysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return SimulatedKeysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static Vector3 mousePosition { get { return new Vector3(0, 0, 0); } }
        public static float GetAxis(string axisName) { return 0f; }
    }
}
