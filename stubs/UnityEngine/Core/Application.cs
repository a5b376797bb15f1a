// Stand-in for the Unity engine (not Unity's code): Application, Screen, Display, Time, Debug, Resources.
using System;
using System.IO;

namespace UnityEngine;

public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

public static class Application
{
    internal static string persistentPath;
    internal static bool quitRequested;

    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Always WindowsPlayer here, whatever the host runs on, unlike Unity, which reports the
    /// platform actually running.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
    /// <summary>
    /// Fixed here, unlike Unity, which gives the version set for the build.
    /// </summary>
    public static string version => "1.0.0";
    public static string persistentDataPath
    {
        get
        {
            // A folder beside the host's binaries, created if missing on every read, unlike
            // Unity's per-user folder.
            persistentPath ??= Path.Combine(AppContext.BaseDirectory, "PersistentData");
            Directory.CreateDirectory(persistentPath);
            return persistentPath;
        }
    }

    // Sends OnApplicationQuit to every script; EngineHost.QuitRequested turns true.
    public static void Quit()
    {
        if (quitRequested) return;
        quitRequested = true;
        Engine.SendQuit();
    }
}

public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

public sealed class SleepTimeout { public const int NeverSleep = -1; }

public struct RefreshRate { public double value => 60; }

public struct Resolution { public RefreshRate refreshRateRatio => default; }

public static class Screen
{
    internal static int w = 1920, h = 1080;
    public static int width => w;
    public static int height => h;
    public static Resolution currentResolution => default;
    public static int sleepTimeout { get; set; } = -2;
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    internal static (int w, int h)? pending;
    // As in Unity, the switch happens when the current frame is finished.
    public static void SetResolution(int width, int height, bool fullscreen) { pending = (width, height); }
    internal static void ApplyPending() { if (pending is (int, int) p) (w, h, pending) = (p.w, p.h, null); }
}

public class Display
{
    public static Display main { get; } = new Display();
    public int systemWidth => 1920;
    public int systemHeight => 1080;
}

public static class Time
{
    internal const float Step = 0.02f;
    internal static double timeD;
    internal static int frames;
    /// <summary>
    /// Every frame lasts exactly 0.02 s here, unlike Unity, which measures each frame's time.
    /// </summary>
    public static float deltaTime => Step;
    public static float fixedDeltaTime => Step;
    public static int frameCount => frames;
}

public static class Debug
{
    public static void Log(object message) => EngineHost.Write(message?.ToString() ?? "Null");
    public static void LogError(object message) => EngineHost.Write("[Error] " + (message?.ToString() ?? "Null"));
    public static void LogException(Exception exception)
    {
        if (exception is System.Reflection.TargetInvocationException t && t.InnerException != null) exception = t.InnerException;
        EngineHost.Write("[Exception] " + (exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message));
        if (exception?.StackTrace != null && EngineHost.LogStackTraces) EngineHost.Write(exception.StackTrace);
    }
}

public class Resources
{
    public static T Load<T>(string path) where T : Object =>
        path != null && Engine.resources.TryGetValue(path, out var o) && !Object.IsNull(o) ? o as T : null;

    /// <summary>
    /// Unloads nothing and is already done when returned, unlike Unity, which frees unused assets
    /// asynchronously.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets()
    {
        var op = new AsyncOperation();
        op.Finish();
        return op;
    }
}
