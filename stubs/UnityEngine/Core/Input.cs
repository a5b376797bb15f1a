// Stand-in for the Unity engine (not Unity's code): Input fed by EngineHost, and KeyCode.
using System.Collections.Generic;

namespace UnityEngine;

public static class Input
{
    // This frame's keys (a press lasts one frame) and those queued for the next.
    internal static readonly HashSet<KeyCode> held = new(), queued = new();
    internal static readonly HashSet<int> mouseDown = new(), mouseQueued = new();
    internal static float wheel, wheelQueued;
    internal static Vector3 mouse;

    internal static void NextFrame()
    {
        held.Clear(); held.UnionWith(queued); queued.Clear();
        mouseDown.Clear(); mouseDown.UnionWith(mouseQueued); mouseQueued.Clear();
        wheel = wheelQueued; wheelQueued = 0;
    }

    internal static void Clear()
    {
        held.Clear(); queued.Clear(); mouseDown.Clear(); mouseQueued.Clear();
        wheel = wheelQueued = 0; mouse = default;
    }

    public static Vector3 mousePosition => mouse;
    /// <summary>
    /// A key counts as held only in the frame after it is queued, so GetKey is true just on the
    /// press frame, unlike Unity, where it stays true while the key is down.
    /// </summary>
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key);
    public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
    /// <summary>
    /// Every other axis name gives 0 in this stub, where Unity throws for an undefined axis.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? wheel : 0f;
}

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    KeypadEnter = 271,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
}
