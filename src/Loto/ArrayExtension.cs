/*
 * Appends an item by resizing the array one longer; a null array becomes a one-element array.
 */
using System;

namespace Loto
{
    public static class ArrayExtension
    {
        public static void PushBack<T>(ref T[] array, T item)
        {
            Array.Resize(ref array, array == null ? 1 : array.Length + 1);
            array[array.Length - 1] = item;
        }
    }
}
