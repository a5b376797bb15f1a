using SQLite;

/// <summary>
/// One practice session in the database (table IVSession).
/// </summary>
public class IVSession
{
    [PrimaryKey, AutoIncrement]
    public int SessionID { get; set; }

    /// <summary>
    /// JSON of club to shot count, e.g. {"Driver":3,"Iron7":2}.
    /// </summary>
    public string ShotCountByClub { get; set; }
}
