/// <summary>
/// A two-valued setting whose default value is Off, which is 0; On is 1.
/// </summary>
public enum OnOffOption
{
    Off,
    On,
}
