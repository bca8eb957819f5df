// Stands in for the Unity engine: 2D colliders and the point raycast that finds one under a world point.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        public bool OverlapPoint(Vector2 point)
        {
            return enabled && gameObject.activeInHierarchy && Contains(transform.InverseTransformPoint(point));
        }

        internal virtual bool Contains(Vector2 local)
        {
            return false;
        }

        internal Vector3 center
        {
            get { return transform.TransformPoint(offset); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override bool Contains(Vector2 local)
        {
            var o = offset;
            return System.Math.Abs(local.x - o.x) <= size.x / 2f && System.Math.Abs(local.y - o.y) <= size.y / 2f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        // The game casts with a zero direction: the hit is the collider under the origin, the nearest in z
        // (the latest made among equals).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            Collider2D best = null;
            float bestZ = 0f;
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components)
                {
                    if (c is Collider2D collider && collider.OverlapPoint(origin))
                    {
                        float z = go.transform.position.z;
                        if (best == null || z <= bestZ)
                        {
                            best = collider;
                            bestZ = z;
                        }
                    }
                }
            }
            return new RaycastHit2D { collider = best };
        }
    }
}
