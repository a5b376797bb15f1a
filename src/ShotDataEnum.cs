/// <summary>
/// The values of a shot (IVShotData).
/// </summary>
public enum ShotDataEnum
{
    Speed,
    Angle,
    Direction,
    SpinRate,
    SpinAxis,
    BackSpin,
    SideSpin,
}
