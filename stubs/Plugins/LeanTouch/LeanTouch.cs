// Stand-in for Lean Touch's LeanTouch component: turns the mouse of the engine's Input into finger events each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    public class LeanTouch : MonoBehaviour
    {
        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        public static Action<LeanFinger> OnFingerDown;

        public static Action<LeanFinger> OnFingerUp;

        private static LeanTouch instance;

        private void Awake()
        {
            // One component serves every scene.
            if (instance != null && instance != this)
            {
                Destroy(this);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
                Fingers.Clear();
            }
        }

        private void Update()
        {
            if (instance != this)
            {
                return;
            }
            // A finger lifted last frame leaves the list now.
            Fingers.RemoveAll(f => f.Up);
            Vector3 mouse = Input.mousePosition;
            // Only mouse button 0 makes a finger, and at most one at a time; the real Lean Touch
            // reads each touch on the screen as its own finger.
            if (Input.GetMouseButtonDown(0) && Fingers.Count == 0)
            {
                var finger = new LeanFinger { ScreenPosition = mouse };
                Fingers.Add(finger);
                if (OnFingerDown != null)
                {
                    OnFingerDown(finger);
                }
            }
            foreach (var finger in Fingers)
            {
                finger.ScreenPosition = mouse;
            }
            if (Input.GetMouseButtonUp(0) && Fingers.Count > 0)
            {
                var finger = Fingers[0];
                finger.Up = true;
                if (OnFingerUp != null)
                {
                    OnFingerUp(finger);
                }
            }
        }
    }
}
