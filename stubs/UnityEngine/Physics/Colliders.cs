// Stand-in for the Unity engine (not Unity's code): Collider, MeshCollider, SphereCollider and
// Rigidbody: plain geometry on the Transform, used by Physics for ray casts and triggers.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent, else null.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World AABB; empty while the collider is disabled or its object inactive, as Unity.</summary>
        public Bounds bounds => IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>Casts against this collider alone (its layer and trigger flag don't matter).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return IsLive && RaycastWorld(ray, maxDistance, out hitInfo);
        }

        internal bool IsLive => this != null && enabled && gameObject != null && gameObject.activeInHierarchy;
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
        internal virtual bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit) { hit = default; return false; }

        /// <summary>The Transform as an affine map, world = o + x*ax + y*ay + z*az (exact for any
        /// position/rotation/scale hierarchy, TransformPoint being affine).</summary>
        internal Vector3[] Frame()
        {
            Transform t = transform;
            Vector3 o = t.TransformPoint(Vector3.zero);
            return new[] { o, t.TransformPoint(Vector3.right) - o, t.TransformPoint(Vector3.up) - o, t.TransformPoint(Vector3.forward) - o };
        }

        internal static Vector3 Apply(Vector3[] f, Vector3 p) => f[0] + f[1] * p.x + f[2] * p.y + f[3] * p.z;
    }

    /// <summary>Triangles of a mesh, hit from either side.</summary>
    public class MeshCollider : Collider
    {
        private Mesh m_Mesh;
        private bool m_Assigned;
        // World copy of the vertices, rebuilt when the mesh or the Transform changes.
        private Vector3[] m_World, m_CacheFrame;
        private Bounds m_WorldBounds;
        private Mesh m_CacheMesh;
        private int m_CacheVersion;

        /// <summary>Until assigned, the object's MeshFilter mesh (what Unity picks when it is added).</summary>
        public Mesh sharedMesh
        {
            get => m_Assigned ? m_Mesh : GetComponent<MeshFilter>()?.sharedMesh;
            set { m_Mesh = value; m_Assigned = true; }
        }

        private Vector3[] WorldVertices()
        {
            Mesh mesh = sharedMesh;
            if (mesh == null) return null;
            Vector3[] f = Frame();
            if (m_World != null && ReferenceEquals(mesh, m_CacheMesh) && mesh.m_Version == m_CacheVersion
                && f[0].Equals(m_CacheFrame[0]) && f[1].Equals(m_CacheFrame[1]) && f[2].Equals(m_CacheFrame[2]) && f[3].Equals(m_CacheFrame[3]))
                return m_World;
            Vector3[] local = mesh.VerticesNoCopy;
            m_World = new Vector3[local.Length];
            m_WorldBounds = new Bounds(f[0], Vector3.zero);
            for (int i = 0; i < local.Length; i++)
            {
                m_World[i] = Apply(f, local[i]);
                if (i == 0) m_WorldBounds = new Bounds(m_World[0], Vector3.zero); else m_WorldBounds.Encapsulate(m_World[i]);
            }
            m_CacheMesh = mesh; m_CacheVersion = mesh.m_Version; m_CacheFrame = f;
            return m_World;
        }

        internal override Bounds WorldBounds() => WorldVertices() != null ? m_WorldBounds : base.WorldBounds();

        /// <summary>Nearest triangle along the ray; the normal faces the ray's origin.</summary>
        internal override bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3[] w = WorldVertices();
            if (w == null) return false;
            Bounds box = m_WorldBounds;
            box.extents += Vector3.one * 0.0001f;
            if (!box.IntersectRay(ray, out float boxDist) || boxDist > maxDistance) return false;
            int[] tris = m_CacheMesh.TrianglesNoCopy;
            double best = double.PositiveInfinity;
            int bestTri = -1;
            for (int t = 0; t + 2 < tris.Length; t += 3)
            {
                if (tris[t] >= w.Length || tris[t + 1] >= w.Length || tris[t + 2] >= w.Length) continue;
                double d = Physics.RayTriangle(ray.origin, ray.direction, w[tris[t]], w[tris[t + 1]], w[tris[t + 2]]);
                if (d >= 0 && d <= maxDistance && d < best) { best = d; bestTri = t; }
            }
            if (bestTri < 0) return false;
            Vector3 a = w[tris[bestTri]], n = Vector3.Cross(w[tris[bestTri + 1]] - a, w[tris[bestTri + 2]] - a).normalized;
            if (Vector3.Dot(n, ray.direction) > 0f) n = -n;
            hit = new RaycastHit { point = ray.GetPoint((float)best), normal = n, distance = (float)best, collider = this };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }

        /// <summary>World centre and radius (radius times the largest axis scale, as Unity).</summary>
        internal void World(out Vector3 c, out float r)
        {
            Vector3[] f = Frame();
            c = Apply(f, center);
            r = Math.Abs(radius) * Math.Max(f[1].magnitude, Math.Max(f[2].magnitude, f[3].magnitude));
        }

        internal override Bounds WorldBounds()
        {
            World(out Vector3 c, out float r);
            return new Bounds(c, Vector3.one * (2f * r));
        }

        /// <summary>Misses when the ray starts inside, as Unity's casts do.</summary>
        internal override bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            World(out Vector3 c, out float r);
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
            if (cc <= 0f || b > 0f || disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t > maxDistance) return false;
            Vector3 p = ray.GetPoint(t);
            hit = new RaycastHit { point = p, normal = (p - c).normalized, distance = t, collider = this };
            return true;
        }
    }

    /// <summary>
    /// A body the game moves itself: no forces, gravity or collisions move it here. Rule for
    /// velocity: at each physics step (after FixedUpdate, before trigger messages) a value set since
    /// the previous step is kept; otherwise it becomes (position now - position at the previous
    /// step) / Time.fixedDeltaTime. A body's first step keeps the value it has.
    /// </summary>
    public class Rigidbody : Component
    {
        private Vector3 m_Velocity, m_LastPosition;
        private bool m_HasLast, m_VelocitySet;

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_VelocitySet = true; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        internal void Step(float dt)
        {
            Vector3 p = transform.position;
            if (m_HasLast && !m_VelocitySet) m_Velocity = (p - m_LastPosition) / dt;
            m_VelocitySet = false;
            m_LastPosition = p;
            m_HasLast = true;
        }
    }
}
