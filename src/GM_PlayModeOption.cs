/// <summary>
/// Stroke: each player tees off from the tee of its tee option; Par3: every hole from its par 3 tee.
/// </summary>
public enum GM_PlayModeOption
{
    Stroke,
    Par3,
}
