using UnityEngine;

/// <summary>
/// Caps the render resolution of the 3D scenes.
/// </summary>
public static class IVGraphicQualitySetter
{
    public const int MAX_3D_WIDTH = 1920;
    public const int MAX_3D_HEIGHT = 1080;

    /// <summary>
    /// The screen's own size, kept before any 3D cap (the size change the cap makes is not taken for it).
    /// </summary>
    public static Vector2Int ORIGINAL_RESOLUTION { get => _original; set { if (value == _capped) _capped = default; else _original = value; } }
    static Vector2Int _original, _capped;

    /// <summary>
    /// Renders at the original size scaled down, aspect kept, to fit 1920x1080 at most.
    /// </summary>
    public static void SetGame3DDeviceResolution()
    {
        int width = ORIGINAL_RESOLUTION.x > 0 ? ORIGINAL_RESOLUTION.x : Screen.width;
        int height = ORIGINAL_RESOLUTION.y > 0 ? ORIGINAL_RESOLUTION.y : Screen.height;

        float scale = System.Math.Min(1f, System.Math.Min((float)MAX_3D_WIDTH / width, (float)MAX_3D_HEIGHT / height));
        width = Mathf.RoundToInt(width * scale);
        height = Mathf.RoundToInt(height * scale);

        if (width != Screen.width || height != Screen.height) _capped = new Vector2Int(width, height);
        Screen.SetResolution(width, height, true);
        Debug.Log($"3D resolution: {width}x{height}");
    }
}
