using SQLite;

/// <summary>
/// One shot of a session in the database (table IVShotLog): the club and the shot's values.
/// </summary>
public class IVShotLog
{
    [Indexed]
    public int SessionID { get; set; }

    public IVClubTypeEnum ClubType { get; set; }

    /// <summary>
    /// Ball speed, m/s.
    /// </summary>
    public float Speed { get; set; }

    /// <summary>
    /// Launch angle, degrees.
    /// </summary>
    public float Angle { get; set; }

    /// <summary>
    /// Launch direction, degrees.
    /// </summary>
    public float Direction { get; set; }

    /// <summary>
    /// Spin rate, rpm.
    /// </summary>
    public float SpinRate { get; set; }

    /// <summary>
    /// Spin axis, degrees.
    /// </summary>
    public float SpinAxis { get; set; }
}
