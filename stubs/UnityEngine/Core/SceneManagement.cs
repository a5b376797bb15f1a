// Stand-in for the Unity engine (not Unity's code): scenes, built by EngineHost.RegisterScene's builders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single = 0, Additive = 1 }

internal sealed class SceneData
{
    internal string name;
    internal int buildIndex;
    internal static SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
}

internal sealed class SceneLoadOp
{
    internal AsyncOperation op;
    internal string name;
    internal LoadSceneMode mode;
    internal SceneData unload;
}

public struct Scene
{
    readonly SceneData data;
    internal Scene(SceneData d) { data = d; }
    public int buildIndex => data?.buildIndex ?? -1;
}

public static class SceneManager
{
    static readonly List<SceneData> loaded = new();
    static SceneData active;
    static readonly List<SceneLoadOp> pending = new();
    static string pendingSingle;

    // Before any load: an untitled scene, build index -1.
    internal static SceneData Active
    {
        get
        {
            if (active == null) loaded.Add(active = new SceneData { name = "Untitled", buildIndex = -1 });
            return active;
        }
    }

    // Single load: at the end of the current frame, or at once outside a frame.
    public static void LoadScene(string sceneName)
    {
        if (!Known(sceneName)) return;
        // Unity loads the scene in the next frame, but outside a frame this stub builds it before
        // returning, so its objects already exist when the call ends.
        if (Engine.inFrame) pendingSingle = sceneName;
        else LoadSingleNow(sceneName);
    }

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        if (!Known(sceneName)) return null;
        var op = new AsyncOperation();
        pending.Add(new SceneLoadOp { op = op, name = sceneName, mode = mode });
        return op;
    }

    public static AsyncOperation UnloadSceneAsync(string sceneName)
    {
        var s = loaded.FirstOrDefault(x => x.name == sceneName && !pending.Any(p => p.unload == x));
        if (s == null) { Debug.LogError($"Scene to unload is invalid: {sceneName}"); return null; }
        var op = new AsyncOperation();
        pending.Add(new SceneLoadOp { op = op, name = sceneName, unload = s });
        return op;
    }

    static bool Known(string name)
    {
        if (name != null && Engine.sceneBuilders.ContainsKey(name)) return true;
        Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
        return false;
    }

    static void DestroyRoots(Func<GameObject, bool> which)
    {
        foreach (var go in Engine.SceneObjects().Where(g => g.tr.parentT == null && which(g)).ToArray()) Engine.DestroyNow(go);
    }

    static void LoadSingleNow(string name)
    {
        DestroyRoots(g => g.sceneData != SceneData.DontDestroy);
        loaded.Clear();
        active = null;
        BuildScene(name, LoadSceneMode.Single);
    }

    static void BuildScene(string name, LoadSceneMode mode)
    {
        var s = new SceneData { name = name, buildIndex = Engine.sceneOrder.IndexOf(name) };
        loaded.Add(s);
        if (mode == LoadSceneMode.Single || active == null) active = s;
        Engine.BuildInto(s, Engine.sceneBuilders[name]);
    }

    // End of frame: async loads/unloads step on, then a pending single load.
    internal static void RunPending()
    {
        foreach (var p in pending.ToArray())
        {
            if (p.unload != null)
            {
                pending.Remove(p);
                DestroyRoots(g => g.sceneData == p.unload);
                loaded.Remove(p.unload);
                if (active == p.unload) active = loaded.FirstOrDefault(x => x != SceneData.DontDestroy);
                p.op.Finish();
                continue;
            }
            // Progress rises by a fixed 0.3 at each end of frame rather than with real loading
            // work as in Unity, then holds at 0.9 until activation is allowed.
            if (p.op.prog < 0.9f) { p.op.prog = Math.Min(0.9f, p.op.prog + 0.3f); continue; }
            if (!p.op.allowActivation) continue;
            pending.Remove(p);
            if (p.mode == LoadSceneMode.Single) LoadSingleNow(p.name);
            else BuildScene(p.name, LoadSceneMode.Additive);
            p.op.Finish();
        }
        if (pendingSingle != null)
        {
            var n = pendingSingle; pendingSingle = null;
            LoadSingleNow(n);
        }
    }

    internal static void Reset() { pending.Clear(); pendingSingle = null; loaded.Clear(); active = null; }
}
