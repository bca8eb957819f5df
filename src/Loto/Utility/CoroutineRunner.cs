using System.Collections;
using UnityEngine;

namespace Loto.Utility
{
    /// <summary>
    /// Runs coroutines for code that is not a component, on an object that lives through scene loads.
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
        private static CoroutineRunner instance;

        public static Coroutine RunCoroutine(IEnumerator routine)
        {
            if (instance == null)
            {
                var holder = new GameObject("CoroutineRunner");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<CoroutineRunner>();
            }
            return instance.StartCoroutine(routine);
        }
    }
}
