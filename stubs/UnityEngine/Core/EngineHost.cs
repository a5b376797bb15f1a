// Stand-in for the Unity engine (not Unity's code): EngineHost, the host's and tests' handle on the engine.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class EngineHost
{
    // Every Debug line (also written to stdout).
    public static event Action<string> Logged;
    public static bool EchoToConsole { get; set; } = true;
    public static bool LogStackTraces { get; set; }

    internal static void Write(string line) { if (EchoToConsole) Console.WriteLine(line); Logged?.Invoke(line); }

    // Build index = registration order.
    public static void RegisterScene(string name, Action builder)
    {
        if (!Engine.sceneBuilders.ContainsKey(name)) Engine.sceneOrder.Add(name);
        Engine.sceneBuilders[name] = builder;
    }
    public static void RegisterResource(string path, Object asset) => Engine.resources[path] = asset;
    // An addressable asset: an Object, or an IList of them for a label.
    public static void RegisterAddressable(object key, object asset) => Engine.addressables[key] = asset;
    public static void DefineLayer(int index, string name) => LayerMask.SetLayerName(index, name);

    public static int AddressableRefCount(object key) => Engine.addrCounts.TryGetValue(key, out var c) ? c[0] - c[1] : 0;
    public static int AddressableLoadCount(object key) => Engine.addrCounts.TryGetValue(key, out var c) ? c[0] : 0;

    // Objects made inside are assets (prefabs): in no scene, no life cycle, not found by Find.
    public static T CreateAsset<T>(Func<T> make)
    {
        Engine.assetDepth++;
        try { return make(); } finally { Engine.assetDepth--; }
    }
    public static void AsAsset(Action a) => CreateAsset<object>(() => { a(); return null; });

    // Objects created inside get Awake/OnEnable only after 'a' returns (fields set first).
    public static void Build(Action a) => Engine.Build(a);

    public static void LoadScene(string name) => SceneManager.LoadScene(name);

    public static int FrameCount => Time.frames;
    public static void Frame() => Engine.Frame();
    // Ends the frame typed input acted in: what it destroyed is gone before the next frame, as after a click in Unity.
    public static void EndInputFrame() => Engine.ProcessDestroys();
    public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
    public static void RunFor(float seconds) => RunFrames((int)Math.Ceiling(seconds / Time.Step - 1e-4));

    public static bool QuitRequested => Application.quitRequested;

    // OnApplicationQuit to all, then every object is destroyed.
    public static void Quit()
    {
        Application.quitRequested = true;
        Engine.SendQuit();
        Engine.DestroyAll();
    }

    // For tests: destroys everything, clears scenes, loads, coroutines, input, time; keeps registrations.
    public static void Reset()
    {
        Engine.Reset();
        Physics.ResetTriggers();
    }

    // Where PlayerPrefs and persistentDataPath live (prefs reloaded from there).
    public static string PersistentDataPath
    {
        get => Application.persistentDataPath;
        set { Application.persistentPath = value; PlayerPrefs.Reload(); }
    }

    // Input for the next frame.
    public static void PressKeys(params KeyCode[] keys) => Input.queued.UnionWith(keys);
    public static void SetMouse(Vector3 position) => Input.mouse = position;
    public static void MouseDown(int button) => Input.mouseQueued.Add(button);
    public static void Wheel(float delta) => Input.wheelQueued += delta;
    public static void SetScreen(int width, int height) { Screen.w = width; Screen.h = height; Screen.pending = null; }
}
