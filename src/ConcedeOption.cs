/// <summary>
/// Whether a ball stopping close to the cup may be conceded.
/// </summary>
public enum ConcedeOption
{
    Off,
    On,
}
