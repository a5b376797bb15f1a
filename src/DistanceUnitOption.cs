/// <summary>
/// Units for distances: long distances in yards with short ones in yards or feet, or all in metres.
/// </summary>
public enum DistanceUnitOption
{
    YardYard,
    YardFeet,
    Meter,
}
