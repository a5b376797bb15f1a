// Stand-in for the Unity engine (not Unity's code): Physics (ray casts against colliders, trigger
// enter/exit each fixed step) and LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        /// <summary>Nearest hit among the enabled colliders (triggers too, Unity's default) of active
        /// objects whose layer is in layerMask: MeshCollider triangles from either side, spheres.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.RaycastWorld(ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
            }
            return found;
        }

        /// <summary>Distance along d to triangle abc from either side (Moller-Trumbore), -1 if none.</summary>
        internal static double RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c)
        {
            double e1x = b.x - a.x, e1y = b.y - a.y, e1z = b.z - a.z, e2x = c.x - a.x, e2y = c.y - a.y, e2z = c.z - a.z;
            double px = d.y * e2z - d.z * e2y, py = d.z * e2x - d.x * e2z, pz = d.x * e2y - d.y * e2x;
            double det = e1x * px + e1y * py + e1z * pz;
            if (Math.Abs(det) < 1e-14) return -1;
            double sx = o.x - a.x, sy = o.y - a.y, sz = o.z - a.z;
            double u = (sx * px + sy * py + sz * pz) / det;
            if (u < -1e-7 || u > 1 + 1e-7) return -1;
            double qx = sy * e1z - sz * e1y, qy = sz * e1x - sx * e1z, qz = sx * e1y - sy * e1x;
            double v = (d.x * qx + d.y * qy + d.z * qz) / det;
            if (v < -1e-7 || u + v > 1 + 1e-7) return -1;
            return (e2x * qx + e2y * qy + e2z * qz) / det;
        }

        // Overlapping (trigger, other) pairs at the last step, in the order they began.
        private static List<(Collider, Collider)> s_Pairs = new List<(Collider, Collider)>();

        /// <summary>
        /// One physics step (the player loop calls it once per fixed step, after FixedUpdate): updates
        /// each Rigidbody's velocity, then finds the overlapping pairs where one collider is a trigger
        /// and at least one has a Rigidbody (not the same one). A pair that starts overlapping sends
        /// OnTriggerEnter(Collider other) to the components of both objects (the trigger's first);
        /// one that stops sends OnTriggerExit. A pair whose collider is disabled, deactivated or
        /// destroyed is dropped without OnTriggerExit, as in Unity.
        /// </summary>
        internal static void Simulate()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(Time.fixedDeltaTime);
            var live = Object.FindObjectsOfType<Collider>().Where(c => c.IsLive).Select(c => (c, body: c.attachedRigidbody)).ToList();
            var now = new List<(Collider, Collider)>();
            foreach (var (a, ra) in live)
            {
                if (ra == null) continue;
                foreach (var (b, rb) in live)
                {
                    if (ReferenceEquals(ra, rb) || !(a.isTrigger || b.isTrigger)) continue;
                    var pair = a.isTrigger && !b.isTrigger ? (a, b) : (b, a);
                    if (!Has(now, pair) && Overlap(a, b)) now.Add(pair);
                }
            }
            var exits = s_Pairs.Where(p => !Has(now, p) && p.Item1.IsLive && p.Item2.IsLive).ToList();
            var enters = now.Where(p => !Has(s_Pairs, p)).ToList();
            s_Pairs = now;
            foreach (var (t, o) in exits) Send("OnTriggerExit", t, o);
            foreach (var (t, o) in enters) Send("OnTriggerEnter", t, o);
        }

        private static bool Has(List<(Collider, Collider)> list, (Collider, Collider) p) =>
            list.Any(q => (ReferenceEquals(q.Item1, p.Item1) && ReferenceEquals(q.Item2, p.Item2)) || (ReferenceEquals(q.Item1, p.Item2) && ReferenceEquals(q.Item2, p.Item1)));

        private static void Send(string message, Collider first, Collider second)
        {
            if (first != null && second != null) first.gameObject.SendMessageToAll(message, second);
            if (first != null && second != null) second.gameObject.SendMessageToAll(message, first);
        }

        /// <summary>Sphere against sphere, sphere against the other's world AABB, else AABB against AABB.</summary>
        private static bool Overlap(Collider a, Collider b)
        {
            if (!(a is SphereCollider)) (a, b) = (b, a);
            if (!(a is SphereCollider sa)) return a.WorldBounds().Intersects(b.WorldBounds());
            sa.World(out Vector3 c, out float r);
            if (b is SphereCollider sb) { sb.World(out Vector3 c2, out float r2); return (c - c2).sqrMagnitude <= (r + r2) * (r + r2); }
            return (b.WorldBounds().ClosestPoint(c) - c).sqrMagnitude <= r * r;
        }

        /// <summary>Forgets the overlaps (engine reset).</summary>
        internal static void ResetTriggers() => s_Pairs = new List<(Collider, Collider)>();
    }

    /// <summary>Layer names: Unity's built-in ones and the project's own (what the project's layer
    /// settings hold); EngineHost.DefineLayer names more through SetLayerName.</summary>
    public struct LayerMask
    {
        private static readonly string[] s_Names = new string[32];
        static LayerMask()
        {
            string[] known = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ball", "Onemesh", "Green", "Ignore Onemesh", "Grid" };
            Array.Copy(known, s_Names, known.Length);
        }

        /// <summary>Index of the named layer, -1 if none has that name.</summary>
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(s_Names, layerName);

        internal static void SetLayerName(int layer, string name) => s_Names[layer] = name;
    }
}
