/// <summary>
/// Ball status the device reports, in rising order (callers compare with >=).
/// </summary>
public enum IVBallReadyStatus
{
    NoFound,
    Found,
    BallReady,
    StickReady,
}
