// Stands in for the Unity engine: the frame clock that the engine's loop drives.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get { return deltaTime; } }

        internal static int frameCount;
    }
}
