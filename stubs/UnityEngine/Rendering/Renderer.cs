// Stand-in for the Unity engine (not Unity's code): Renderer, MeshRenderer, SpriteRenderer and
// MeshFilter: hold their materials / meshes (instance copies on first .material / .mesh access,
// as Unity) and report world bounds from the mesh.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        // Instances made by .material belong to this renderer only (a copy made by Instantiate makes its own).
        Material[] _instances;
        int _instancesOwnerId;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                m_Materials = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone();
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        // This renderer's own copy of the first material (made on first access).
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                var shared = m_Materials[0];
                if (_instances == null || _instancesOwnerId != id) { _instances = new Material[0]; _instancesOwnerId = id; }
                if (shared == null || Array.IndexOf(_instances, shared) >= 0) return shared;
                var inst = new Material(shared) { name = shared.name + " (Instance)" };
                Array.Resize(ref _instances, _instances.Length + 1);
                _instances[_instances.Length - 1] = inst;
                m_Materials = (Material[])m_Materials.Clone();
                return m_Materials[0] = inst;
            }
        }

        // World bounds: the MeshFilter's mesh bounds through the transform, else an empty box at the position.
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                var t = transform;
                if (mesh == null) return new Bounds(t.position, Vector3.zero);
                Vector3 min = mesh.bounds.min, max = mesh.bounds.max;
                var b = new Bounds(t.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer { public Sprite sprite { get; set; } }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        Mesh _instance;
        int _instanceOwnerId;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // This filter's own copy of the mesh, made on first access; from then on sharedMesh is that copy too.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || _instanceOwnerId == id && ReferenceEquals(_instance, m_Mesh)) return m_Mesh;
                var copy = Instantiate(m_Mesh);
                copy.name = m_Mesh.name + " Instance";
                _instanceOwnerId = id;
                return _instance = m_Mesh = copy;
            }
        }
    }
}
