// Stands in for the Unity engine: Application, Screen, Camera and Resources of a headless Android player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        Landscape = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static string productName { get { return "Loto"; } }

        public static string identifier { get { return "local.loto"; } }

        public static string version { get { return "1.0"; } }

        public static bool isPlaying { get { return true; } }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void OpenURL(string url)
        {
            // Only writes the address to the console here, whereas Unity opens it in the device's
            // browser or the app that handles it.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.Quitting = true;
        }
    }

    public static class Screen
    {
        static ScreenOrientation current = ScreenOrientation.Portrait;

        static bool Landscape { get { return current == ScreenOrientation.LandscapeLeft || current == ScreenOrientation.LandscapeRight; } }

        public static int width { get { return Landscape ? 1920 : 1080; } }

        public static int height { get { return Landscape ? 1080 : 1920; } }

        // AutoRotation leaves the device as it is.
        public static ScreenOrientation orientation
        {
            get { return current; }
            set
            {
                if (value != ScreenOrientation.AutoRotation)
                {
                    current = value;
                }
            }
        }

        public static bool autorotateToPortrait { get; set; }

        public static bool autorotateToPortraitUpsideDown { get; set; }

        public static bool autorotateToLandscapeLeft { get; set; }

        public static bool autorotateToLandscapeRight { get; set; }

        public static int sleepTimeout { get; set; }
    }

    public class Camera : Behaviour
    {
        // The first active camera; one is made (and kept across scenes) when a scene has none.
        public static Camera main
        {
            get
            {
                // Any Camera counts here, tagged or not; Unity's Camera.main looks only for an
                // enabled camera tagged MainCamera and gives null when there is none.
                var camera = Object.FindObjectOfType<Camera>();
                if (camera == null)
                {
                    var go = new GameObject("Main Camera");
                    Object.DontDestroyOnLoad(go);
                    camera = go.AddComponent<Camera>();
                }
                return camera;
            }
        }

        // Screen and world coincide in x and y.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public static class Resources
    {
        // Every live object of that type, inactive ones included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (go is T self)
                {
                    found.Add(self);
                }
                foreach (var c in go.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
