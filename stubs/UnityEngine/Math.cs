// Stands in for the Unity engine: vectors, rotations, colours, rects, bounds, Mathf and Random as Unity computes them.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public static float Distance(Vector2 a, Vector2 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static bool operator ==(Vector2 a, Vector2 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y;
            return dx * dx + dy * dy < 1e-10f;
        }

        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz < 1e-10f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// x, y, z and w are internal here, so code in another assembly can neither read nor set
        /// them, unlike Unity, where they are public fields.
        /// </summary>
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        internal Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Unity applies z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            const double half = Math.PI / 360.0;
            var qx = new Quaternion((float)Math.Sin(x * half), 0f, 0f, (float)Math.Cos(x * half));
            var qy = new Quaternion(0f, (float)Math.Sin(y * half), 0f, (float)Math.Cos(y * half));
            var qz = new Quaternion(0f, 0f, (float)Math.Sin(z * half), (float)Math.Cos(z * half));
            return qy * qx * qz;
        }

        public Vector3 eulerAngles
        {
            get
            {
                double sx = 2.0 * (w * x - y * z);
                double ex, ey, ez;
                if (Math.Abs(sx) >= 0.999999)
                {
                    ex = Math.Sign(sx) * Math.PI / 2;
                    ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
                    ez = 0.0;
                }
                else
                {
                    ex = Math.Asin(sx);
                    ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
                    ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
                }
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        static float Degrees(double radians)
        {
            double d = radians * 180.0 / Math.PI % 360.0;
            if (d < 0)
            {
                d += 360.0;
            }
            return d >= 359.9999 ? 0f : (float)d;
        }

        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            double dot = from.x * to.x + from.y * to.y + from.z * to.z;
            double len = Math.Sqrt((from.x * from.x + from.y * from.y + from.z * from.z) * (to.x * to.x + to.y * to.y + to.z * to.z));
            if (len < 1e-12 || dot >= len * 0.999999)
            {
                return identity;
            }
            if (dot <= -len * 0.999999)
            {
                // Opposite: half a turn about any axis perpendicular to 'from'.
                var axis = Math.Abs(from.x) > Math.Abs(from.z) ? new Vector3(-from.y, from.x, 0f) : new Vector3(0f, -from.z, from.y);
                double n = Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
                return new Quaternion((float)(axis.x / n), (float)(axis.y / n), (float)(axis.z / n), 0f);
            }
            double cx = from.y * to.z - from.z * to.y, cy = from.z * to.x - from.x * to.z, cz = from.x * to.y - from.y * to.x;
            double cw = len + dot;
            double m = Math.Sqrt(cx * cx + cy * cy + cz * cz + cw * cw);
            return new Quaternion((float)(cx / m), (float)(cy / m), (float)(cz / m), (float)(cw / m));
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n < 1e-12f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
        }
    }

    public struct Color
    {
        /// <summary>
        /// r, g and b are internal here, unlike Unity, where all four channels are public fields.
        /// </summary>
        internal float r;
        internal float g;
        internal float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }

        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
    }

    public struct Rect
    {
        float m_x;
        float m_y;
        float m_width;
        float m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public float x { get { return m_x; } }

        public float y { get { return m_y; } }

        public float width { get { return m_width; } }

        public float height { get { return m_height; } }

        /// <summary>
        /// xMin and yMax take the smaller and the larger edge here, whereas Unity's xMin returns x
        /// itself and its yMax returns y plus height, so the two differ when width or height is
        /// negative.
        /// </summary>
        public float xMin { get { return Math.Min(m_x, m_x + m_width); } }

        public float yMax { get { return Math.Max(m_y, m_y + m_height); } }

        public Vector2 position { get { return new Vector2(m_x, m_y); } }

        public Vector2 size { get { return new Vector2(m_width, m_height); } }

        // As Unity: inclusive at the minimum, exclusive at the maximum (negative sizes allowed).
        public bool Contains(Vector2 point)
        {
            // Unity's Contains(Vector2) tests from x up to x plus width, and likewise for y,
            // without reordering, so it is false for every point when width or height is negative;
            // here such a rect still contains the points between its edges.
            float x0 = Math.Min(m_x, m_x + m_width), x1 = Math.Max(m_x, m_x + m_width);
            float y0 = Math.Min(m_y, m_y + m_height), y1 = Math.Max(m_y, m_y + m_height);
            return point.x >= x0 && point.x < x1 && point.y >= y0 && point.y < y1;
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.m_x == b.m_x && a.m_y == b.m_y && a.m_width == b.m_width && a.m_height == b.m_height;
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
        }
    }

    public struct Bounds
    {
        internal Vector3 center;
        Vector3 m_extents;

        /// <summary>
        /// This constructor and center are internal here, while in Unity the Bounds(center, size)
        /// constructor and center are public.
        /// </summary>
        internal Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            m_extents = new Vector3(size.x * 0.5f, size.y * 0.5f, size.z * 0.5f);
        }

        public Vector3 extents { get { return m_extents; } }

        public Vector3 size { get { return new Vector3(m_extents.x * 2f, m_extents.y * 2f, m_extents.z * 2f); } }

        public Vector3 min { get { return center - m_extents; } }

        public Vector3 max { get { return center + m_extents; } }
    }

    public struct Mathf
    {
        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // 0 to 1, both inclusive.
        public static float value
        {
            get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min inclusive, max exclusive; min when they are equal; (max, min] when max is below min.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + rng.NextInt64((long)max - min));
            }
            return min == max ? min : (int)(min - rng.NextInt64((long)min - max));
        }
    }
}
