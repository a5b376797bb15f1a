/// <summary>
/// How a practice mode picks the next target distance.
/// </summary>
public enum DistanceModeOption
{
    Fixed,
    Increased,
    Random,
}
