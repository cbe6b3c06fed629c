// Stand-in for the Unity engine: input. There is no screen: no touch, no mouse button and no key is
// down unless a test or the start puts it there with the stand-in-only members below (not Unity APIs):
//   Input.SetTouches(params Touch[])   the touches of the next frames, until set again (none: SetTouches())
//   Input.PressKey(string)             GetKeyDown(name) for one frame
// "For one frame" means until the end of the next Host.Frame(), so a test sets them and then runs a frame.
// There is no mouse: its buttons are never down and it stays at the origin.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly HashSet<string> keysDown = new HashSet<string>();

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }

        public static bool GetKeyDown(string name) { return keysDown.Contains(name); }

        /// <summary>Stand-in only: the touches seen from now on, until set again.</summary>
        public static void SetTouches(params Touch[] current) { touches = (Touch[])current.Clone(); }

        /// <summary>Stand-in only: a key (by its name, e.g. "escape") goes down for one frame.</summary>
        public static void PressKey(string name) { keysDown.Add(name); }

        /// <summary>Ends the one-frame states; called by Host at the end of each frame.</summary>
        internal static void EndFrame()
        {
            keysDown.Clear();
        }

        /// <summary>No touch and no key; called by Host.Reset.</summary>
        internal static void Clear()
        {
            touches = new Touch[0];
            EndFrame();
        }
    }
}
