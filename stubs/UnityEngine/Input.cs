// Stands in for the Unity engine: Input, fed one event a frame by the engine's taps and keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static readonly Queue<Action> events = new Queue<Action>();
        static bool down, up;
        static KeyCode key;

        public static bool multiTouchEnabled { get; set; }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// This stub fixes the count at 0, so GetTouch always throws, while Unity reports the
        /// touches currently on the screen.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode k)
        {
            return k != KeyCode.None && k == key;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        // A tap: the press in one frame, the release in the next.
        internal static void QueueTap(Vector3 position)
        {
            events.Enqueue(() => { mousePosition = position; down = true; });
            events.Enqueue(() => up = true);
        }

        internal static void QueueKey(KeyCode k)
        {
            events.Enqueue(() => key = k);
        }

        internal static void NextFrame()
        {
            down = up = false;
            key = KeyCode.None;
            if (events.Count > 0)
            {
                events.Dequeue()();
            }
        }
    }
}
