// Stand-in for the Unity engine (not Unity's code): TextAsset, Terrain, ParticleSystem, Canvas
// (willRenderCanvases once a frame), CanvasGroup, RenderSettings, QualitySettings, SystemInfo,
// Caching, UnityEngine.Profiling.Profiler and the UnityEngine.Rendering namespace.
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
        public override string ToString() => text;
    }

    public sealed class Terrain : Behaviour
    {
        public bool drawHeightmap { get; set; } = true;
    }

    // Only the main module's values are kept; nothing is drawn.
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMax = constant };
        }

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get => _ps.m_Duration; set => _ps.m_Duration = value; }
            public MinMaxCurve startLifetime { get => _ps.m_StartLifetime; set => _ps.m_StartLifetime = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;

        public MainModule main => new MainModule(this);
        public void Play() { }
    }

    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        // Raised once a frame before the canvases would be drawn (after LateUpdate).
        public static event WillRenderCanvases willRenderCanvases;

        // Called by the engine loop once per frame.
        internal static void SendWillRenderCanvases()
        {
            foreach (WillRenderCanvases d in willRenderCanvases?.GetInvocationList() ?? Array.Empty<Delegate>())
                try { d(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Math.Clamp(value, 0f, 1f); }
    }

    public sealed class RenderSettings : Object
    {
        public static Material skybox { get; set; }
    }

    public sealed class QualitySettings : Object
    {
        static int s_VSync = 1;
        public static int vSyncCount { get => s_VSync; set => s_VSync = Math.Clamp(value, 0, 4); }
    }

    public sealed class SystemInfo
    {
        public static string deviceModel => Environment.MachineName + " (" + Environment.OSVersion.Platform + ")";
    }

    // The download cache: a folder under the persistent data path; spaceOccupied = size of its files.
    public struct Cache
    {
        internal string path;
        public long spaceOccupied
        {
            get
            {
                long n = 0;
                if (path != null && Directory.Exists(path))
                    foreach (var f in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                        try { n += new FileInfo(f).Length; } catch (IOException) { }
                return n;
            }
        }
    }

    public sealed class Caching
    {
        public static Cache defaultCache => new Cache { path = Path.Combine(Application.persistentDataPath, "UnityCache") };
    }
}

namespace UnityEngine.Profiling
{
    public sealed class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GC.GetTotalMemory(false));
    }
}

namespace UnityEngine.Rendering
{
    // A namespace exists in an assembly only through a type.
    public enum ShadowCastingMode { Off, On }
}
