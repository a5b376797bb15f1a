// Stand-in for the Unity engine (not Unity's code): Mesh, plain geometry data. As in Unity, the
// getters hand out copies and the setters store copies (no array is changed in place), so a
// shallow clone of a Mesh is an independent copy.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];
        internal int m_Version; // bumped on each geometry change (collider caches)

        /// <summary>Setting vertices recalculates the bounds, as Unity does.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); m_Version++; RecalculateBounds(); }
        }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); }

        /// <summary>Three vertex indices per triangle; a set with an index outside the vertices is
        /// refused with an error, as in Unity.</summary>
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                int[] t = value ?? new int[0];
                foreach (int i in t)
                    if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_Triangles = (int[])t.Clone();
                m_Version++;
            }
        }

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            var b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>No GPU here: the data stays readable.</summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        internal Vector3[] VerticesNoCopy => m_Vertices;
        internal int[] TrianglesNoCopy => m_Triangles;
    }
}
