/// <summary>
/// A tee choice whose default is Kids (0), then Lady, Front and Back (3).
/// </summary>
public enum TeeOption
{
    Kids,
    Lady,
    Front,
    Back,
}
