using UnityEngine;

/// <summary>
/// Values the scenes, states and UI share during a game: the current player, positions, wind,
/// aim, the device's ball status and shot, and the shot results.
/// </summary>
public static class IVGameData
{
    #region player and positions
    public static IVPlayerInfoSO CurrentPlayer { get; set; }
    public static Vector3 TargetPosition { get; set; }
    public static Vector3 BallStartPosition { get; set; }
    public static Vector3 HolecupPosition { get; set; }
    #endregion

    #region wind and aim
    /// <summary>
    /// Metres per second.
    /// </summary>
    public static float WindSpeed { get; set; }
    /// <summary>
    /// Degrees 0 to 360: the world yaw the wind blows toward (0 = +Z, 90 = +X).
    /// </summary>
    public static float WindDirection { get; set; }
    /// <summary>
    /// The player's aim turn in degrees (0..359), on top of TargetDirection.
    /// </summary>
    public static int RotateDirection { get; set; }
    /// <summary>
    /// The hole's view direction in degrees.
    /// </summary>
    public static int TargetDirection { get; set; }
    /// <summary>
    /// False while a shot or a view turn is running.
    /// </summary>
    public static bool IsRotatable { get; set; }
    #endregion

    #region modes
    /// <summary>
    /// True in data mode (shot data shown instead of the landing panorama): SwitchDataMode turns
    /// it on, SwitchGraphicMode off.
    /// </summary>
    public static bool IsDataMode { get; private set; }
    /// <summary>
    /// Set by a holed ball: the replay state shows the shot before the next player.
    /// </summary>
    public static bool NeedReplay { get; set; }
    #endregion

    #region shot
    public static IVBallReadyData BallReadyData { get; } = new IVBallReadyData();
    public static IVShotData ShotData { get; } = new IVShotData();
    public static IVShotResult ShotResult { get; set; } = new IVShotResult();
    public static IVShotResult SimulationResult { get; set; } = new IVShotResult();
    #endregion

    static IVGameData()
    {
        IVGameEvent.AddListener(IVGameEventEnum.SwitchDataMode, () => IsDataMode = true);
        IVGameEvent.AddListener(IVGameEventEnum.SwitchGraphicMode, () => IsDataMode = false);
    }

    /// <summary>
    /// Clears the values of the game that ends. The device's ball status and shot values stay,
    /// with their listeners, since the device and the debug panel outlive the scene.
    /// </summary>
    public static void Reset()
    {
        CurrentPlayer = null;
        TargetPosition = Vector3.zero;
        BallStartPosition = Vector3.zero;
        HolecupPosition = Vector3.zero;
        WindSpeed = 0;
        WindDirection = 0;
        RotateDirection = 0;
        TargetDirection = 0;
        IsRotatable = false;
        NeedReplay = false;
        ShotResult = new IVShotResult();
        SimulationResult = new IVShotResult();
    }
}
