// Stand-in for the Unity engine (not Unity's code): Rect, Bounds (axis-aligned box), Ray, RaycastHit.
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        /// <summary>
        /// position and size can only be read in this stub, unlike Unity, where setting them moves
        /// or resizes the rect.
        /// </summary>
        public Vector2 position => new Vector2(x, y);
        public Vector2 size => new Vector2(width, height);
        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);
        public override string ToString() => $"(x:{Vector3.F(x, "F2")}, y:{Vector3.F(y, "F2")}, width:{Vector3.F(width, "F2")}, height:{Vector3.F(height, "F2")})";
    }

    /// <summary>Axis-aligned box: centre and extents (half the size).</summary>
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
        public Vector3 max { get => center + extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

        public bool Contains(Vector3 p) => ClosestPoint(p) == p;
        public bool Intersects(Bounds b)
        {
            Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
            return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
        }

        /// <summary>The point of the box nearest to p (p itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));

        /// <summary>Ray against the box; distance 0 when the origin is inside.</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            double t0 = 0, t1 = double.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            distance = 0f;
            if (!Slab(o.x, d.x, lo.x, hi.x, ref t0, ref t1) || !Slab(o.y, d.y, lo.y, hi.y, ref t0, ref t1) || !Slab(o.z, d.z, lo.z, hi.z, ref t0, ref t1))
                return false;
            distance = (float)t0;
            return true;
        }

        private static bool Slab(double o, double d, double lo, double hi, ref double t0, ref double t1)
        {
            if (Math.Abs(d) < 1e-12) return o >= lo && o <= hi;
            double a = (lo - o) / d, b = (hi - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }

    public struct Ray
    {
        private Vector3 m_Direction;
        /// <summary>The direction is normalized, as Unity does.</summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
        public override string ToString() => "Origin: " + origin + ", Dir: " + m_Direction;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This gives the collider's own transform in this stub, unlike Unity, which gives the
        /// transform of the attached Rigidbody when the collider has one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }
}
