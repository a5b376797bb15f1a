using UnityEngine;

/// <summary>
/// Constants shared by the game: sizes, heights, UI colours, and the data path.
/// </summary>
public static class IVGlobalConstants
{
    /// <summary>
    /// Height above a point from which rays are cast down onto the ground.
    /// </summary>
    public const float RayHeight = 100f;

    /// <summary>
    /// Golf ball radius in metres (42.67 mm diameter).
    /// </summary>
    public const float IV_BALL_RADIUS = 0.021335f;

    public static readonly Color32 IV_COLOR_GREEN = new Color32(0, 200, 90, 255);
    public static readonly Color32 IV_COLOR_LIGHT_GREEN = new Color32(160, 230, 180, 255);
    public static readonly Color32 IV_COLOR_ACCENT_GREEN = new Color32(0, 255, 120, 255);

    /// <summary>
    /// Folder for the game's stored data; the intro sets it to Application.persistentDataPath.
    /// </summary>
    public static string dataPath;
}
