// Stands in for the Unity engine: scenes, built by the builders registered with Engine.RegisterScene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene("");
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene()
        {
            return active;
        }

        // Unloads every object not kept by DontDestroyOnLoad, runs the scene's builder, then wakes what it made.
        public static void LoadScene(string sceneName)
        {
            // The load happens at once here, with the builder run and its objects woken before
            // returning, while Unity's LoadScene completes the load in the next frame.
            if (!Engine.builders.TryGetValue(sceneName, out var build))
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
            }
            var old = active;
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.transform.parent == null && go.sceneName != Engine.KeptScene)
                {
                    Engine.DestroyNow(go);
                }
            }
            active = new Scene(sceneName);
            Engine.suspend++;
            try
            {
                build();
            }
            finally
            {
                Engine.suspend--;
            }
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Engine.Wake(go);
                }
            }
            activeSceneChanged?.Invoke(old, active);
        }

        // Loads at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.builders.ContainsKey(sceneName))
            {
                Debug.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            var operation = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
            return operation;
        }

        internal static void LoadPending()
        {
            var loads = pending.ToArray();
            pending.Clear();
            foreach (var load in loads)
            {
                try
                {
                    LoadScene(load.Key);
                }
                catch (Exception e)
                {
                    Engine.Log(e);
                }
                load.Value.isDone = true;
            }
        }
    }
}
