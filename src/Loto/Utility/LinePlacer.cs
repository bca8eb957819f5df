/*
 * Lays the given renderers out left to right in one row along local X, separated by SpaceSize, and
 * then shifts the row so it is centered on this object. Update redoes the layout only when
 * SpaceSize or any renderer's measured width has changed since the last pass. Because of
 * ExecuteInEditMode, it also runs in the editor.
 */
using UnityEngine;

namespace Loto.Utility
{
    [ExecuteInEditMode]
    public class LinePlacer : MonoBehaviour
    {
        private float oldSpaceSize = -1;
        public Renderer[] objects;
        public float SpaceSize;
        private float[] widths;

        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
            // The cached widths are compared only while the array has the same count as objects;
            // otherwise a fresh array is made and a full layout is forced.
            if (widths != null && widths.Length == objects.Length)
            {
                if (oldSpaceSize == SpaceSize)
                {
                    bool shouldReturn = true;
                    for (int i = 0; i < objects.Length; i++)
                    {
                        shouldReturn = objects[i].bounds.size.x == widths[i];
                        if (!shouldReturn)
                        {
                            break;
                        }
                    }

                    if (shouldReturn)
                    {
                        return;
                    }
                }
            }
            else
            {
                widths = new float[objects.Length];
            }

            // Example: widths 2 and 4 with SpaceSize 1 give centers 1 and 5 and a span of 7 once
            // the trailing space is removed, so after shifting by 3.5 they sit at -2.5 and 1.5.
            float length = 0;
            for (int i = 0; i < objects.Length; i++)
            {
                widths[i] = objects[i].bounds.size.x;
                objects[i].transform.localPosition =
                    new Vector3(length + widths[i] * 0.5f, objects[i].transform.localPosition.y,
                        objects[i].transform.localPosition.z);
                length += widths[i] + SpaceSize;
            }

            length -= SpaceSize;
            oldSpaceSize = SpaceSize;

            float xDif = length * 0.5f;
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].transform.localPosition = new Vector3(objects[i].transform.localPosition.x - xDif,
                    objects[i].transform.localPosition.y, objects[i].transform.localPosition.z);
            }
        }
    }
}
