/// <summary>
/// Speed of the greens (a stimp value through IVUtil.GetStimpValue).
/// </summary>
public enum GreenSpeedOption
{
    Slow,
    Normal,
    Fast,
}
