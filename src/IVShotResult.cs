using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flight of one shot: the simulated one (IVGameData.SimulationResult) and the one the ball really
/// took (IVGameData.ShotResult).
/// </summary>
public class IVShotResult
{
    public Vector3 StartPosition { get; set; }
    public Vector3 TargetPosition { get; set; }
    public Vector3 ApexPosition { get; set; }
    public Vector3 CarryPosition { get; set; }
    public Vector3 StopPosition { get; set; }
    /// <summary>
    /// Sideways distance of the stop position from the start-to-target line (right positive).
    /// </summary>
    public float SideError { get; set; }
    /// <summary>
    /// Ball position at each fixed step of the flight, for the replay.
    /// </summary>
    public List<Vector3> BallPostions { get; set; } = new List<Vector3>();
}
