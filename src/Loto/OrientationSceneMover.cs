/*
 * Copies the entries of a MenuOrientationChangerT into a serializable list that identifies each
 * transform by its hierarchy path rather than by an object reference. Each entry also holds a copy
 * of every per-orientation RectTransformVal.
 */
using System;
using System.Linq;

using UnityEngine;

namespace Loto
{
    [ExecuteInEditMode]
    public class OrientationSceneMover : MonoBehaviour
    {
        public MenuOrientationChangerT OrientationManager;
        public TransformPathWithVals[] Transforms;

        public void SavePathsAndVals()
        {
            // Replaces the whole array on each call. Values are copied through the
            // RectTransformVal constructor rather than shared.
            Transforms = OrientationManager.Transforms.Select(tv => new TransformPathWithVals(tv)).ToArray();
            Debug.Log("Values copied and saved!");
        }

        [Serializable]
        public class TransformPathWithVals
        {
            public string TransformPath;
            public RectTransformVal[] Vals;

            public TransformPathWithVals()
            {
            }

            public TransformPathWithVals(RectTransformWithVals tv)
            {
                TransformPath = GetTransformPath(tv.Transform);
                Vals = new RectTransformVal[tv.Vals.Length];
                for (int i = 0; i < Vals.Length; i++)
                    Vals[i] = new RectTransformVal(tv.Vals[i]);
            }
        }

        /// <summary>
        /// Builds a slash-separated path from the root down. For example, Button under Panel under
        /// Canvas gives "Canvas/Panel/Button", and a null transform gives the text "null".
        /// </summary>
        public static string GetTransformPath(Transform t)
        {
            if (t == null)
                return "null";
            string path = t.name;
            for(Transform ptr = t.parent; ptr != null; ptr = ptr.parent)
            {
                path = string.Format("{0}/{1}", ptr.name, path);
            }
            return path;
        }
    }
}
