// Stands in for the Unity engine: Transform hierarchy (world values composed from the parents) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, where dropping a Transform into its own subtree is refused with an error
    /// message, this stub returns without any message.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTransform))
            {
                return;
            }
            for (var t = parent; t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    return;
                }
            }
            var worldPos = position;
            var worldRot = rotation;
            var worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            string scene = root.gameObject.sceneName;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                gameObject.sceneName = scene;
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var s = parent == null ? Vector3.one : parent.lossyScale;
                localScl = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
            }
            Engine.ActiveChanged(gameObject, was);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        /// <summary>
        /// Unity makes lossyScale public; this stub keeps it internal.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                var s = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                return new Vector3(s.x * localScl.x, s.y * localScl.y, s.z * localScl.z);
            }
        }

        /// <summary>
        /// Unity's Transform exposes TransformPoint and InverseTransformPoint publicly; this stub
        /// keeps both internal.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            var v = localPos + localRot * new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            return parentTransform == null ? v : parentTransform.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            var p = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
            var v = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(Divide(v.x, localScl.x), Divide(v.y, localScl.y), Divide(v.z, localScl.z));
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        // Unity swaps the Transform for a RectTransform when a UI component asks for one.
        internal Transform BecomeRect()
        {
            var rect = new RectTransform { owner = owner, parentTransform = parentTransform, localPos = localPos, localRot = localRot, localScl = localScl };
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
            }
            foreach (var child in children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            destroyed = true;
            return rect;
        }
    }

    // Anchors are taken at the parent's origin, so the anchored position is the local position.
    public sealed class RectTransform : Transform
    {
        Vector2 size;
        Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get { return new Rect(-pivotPoint.x * size.x, -pivotPoint.y * size.y, size.x, size.y); }
        }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Vector2 pivot
        {
            get { return pivotPoint; }
            set { pivotPoint = value; }
        }

        public Vector2 offsetMin
        {
            get
            {
                var a = anchoredPosition;
                return new Vector2(a.x - size.x * pivotPoint.x, a.y - size.y * pivotPoint.y);
            }
            set
            {
                var m = offsetMin;
                float dx = value.x - m.x, dy = value.y - m.y;
                var a = anchoredPosition;
                size = new Vector2(size.x - dx, size.y - dy);
                anchoredPosition = new Vector2(a.x + dx * (1f - pivotPoint.x), a.y + dy * (1f - pivotPoint.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                var a = anchoredPosition;
                return new Vector2(a.x + size.x * (1f - pivotPoint.x), a.y + size.y * (1f - pivotPoint.y));
            }
            set
            {
                var m = offsetMax;
                float dx = value.x - m.x, dy = value.y - m.y;
                var a = anchoredPosition;
                size = new Vector2(size.x + dx, size.y + dy);
                anchoredPosition = new Vector2(a.x + dx * pivotPoint.x, a.y + dy * pivotPoint.y);
            }
        }
    }
}
