// Stand-in for Lean Touch's LeanFinger: one pressed finger (the mouse) and where it is.
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        internal Vector3 ScreenPosition;

        internal bool Up;

        public Vector3 GetWorldPosition(Camera camera = null)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }
            return camera.ScreenToWorldPoint(ScreenPosition);
        }
    }
}
