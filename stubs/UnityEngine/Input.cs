// Stand-in for UnityEngine (Unity engine): Input. The host feeds it: Input.PressKey makes
// GetKeyDown true during the next frame that runs; Input.SetTouches sets the touches until set
// again.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Touch[] currentTouches = new Touch[0];

        /// <summary>Host: the key goes down; GetKeyDown answers true until the end of the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>Host: the touches Input reports from now on (none when called with no argument).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            currentTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static int touchCount { get { return currentTouches.Length; } }

        public static Touch GetTouch(int index) { return currentTouches[index]; }

        /// <summary>End of a frame: pressed keys are released.</summary>
        internal static void EndFrame()
        {
            keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            currentTouches = new Touch[0];
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }
}
