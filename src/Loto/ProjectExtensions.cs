using System;
using System.Collections.Generic;
using UnityEngine;

namespace Loto
{
    public static class ProjectExtensions
    {
        /// <summary>
        /// count items made by generator from their indexes: 3.Generate(i => i + 1) gives 1, 2, 3.
        /// </summary>
        public static IEnumerable<T> Generate<T>(this int count, Func<int, T> generator)
        {
            for (int i = 0; i < count; i++)
                yield return generator(i);
        }

        /// <summary>
        /// Shuffles in place (Fisher-Yates) with UnityEngine.Random.
        /// </summary>
        public static void ShuffleUnityRnd<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
                list.Swap(i, UnityEngine.Random.Range(0, i + 1));
        }

        public static void Swap<T>(this IList<T> list, int indexA, int indexB)
        {
            T temp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = temp;
        }

        public static bool GetActive(this GameObject gameObject)
        {
            return gameObject.activeSelf;
        }
    }
}
