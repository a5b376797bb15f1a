/// <summary>
/// The clubs a shot can be logged with (the club list's "type" values).
/// </summary>
public enum IVClubTypeEnum
{
    Driver,
    Wood3,
    Wood5,
    Iron4,
    Iron5,
    Iron6,
    Iron7,
    Iron8,
    Iron9,
    PitchingWedge,
    SandWedge,
    Putter,
}
