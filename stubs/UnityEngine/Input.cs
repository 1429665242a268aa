// Stand-in for UnityEngine (Unity engine): Input. The host feeds it: Input.PressKey makes
// GetKeyDown true during the next frame that runs; Input.SetTouches sets the touches until set
// again; Input.SetMousePosition sets the mouse position.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static Touch[] currentTouches = new Touch[0];

        /// <summary>Host: the key goes down; GetKeyDown/GetKey answer true until the end of the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
            keysHeld.Add(key);
        }

        /// <summary>Host: the touches Input reports from now on (none when called with no argument).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            currentTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        /// <summary>Host: the mouse position in screen pixels.</summary>
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }

        public static int touchCount { get { return currentTouches.Length; } }

        public static Touch GetTouch(int index) { return currentTouches[index]; }

        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>End of a frame: pressed keys are released.</summary>
        internal static void EndFrame()
        {
            keysDown.Clear();
            keysHeld.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            currentTouches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }
}
