/// <summary>
/// Wind of a round; each hole rolls a speed in the strength's range.
/// </summary>
public enum GM_WindStrengthOption
{
    None,
    Light,
    Medium,
    Strong,
}
