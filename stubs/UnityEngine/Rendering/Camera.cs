// Stand-in for the Unity engine (not Unity's code): Camera (main, projection values and the
// world-to-viewport conversion, perspective and orthographic) and Light.
using System;

namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        // The first active, enabled camera whose GameObject is tagged "MainCamera".
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }

        // Width / height of the view: the normalized rect times the screen size.
        float aspect
        {
            get
            {
                float w = m_Rect.width * Screen.width, h = m_Rect.height * Screen.height;
                return h > 0f ? w / h : 1f;
            }
        }

        // x, y in 0..1 across the view, z = distance along the camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (m_Orthographic)
            {
                float h = m_OrthographicSize, w = h * aspect;
                return new Vector3(p.x / w * 0.5f + 0.5f, p.y / h * 0.5f + 0.5f, p.z);
            }
            float t = (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0), z = p.z;
            return new Vector3(p.x / (z * t * aspect) * 0.5f + 0.5f, p.y / (z * t) * 0.5f + 0.5f, z);
        }
    }
}
