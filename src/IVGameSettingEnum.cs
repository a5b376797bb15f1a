/// <summary>
/// Settings with a change event (IVGameSettingManager.AddListener).
/// </summary>
public enum IVGameSettingEnum
{
    NP_DistanceMode,
    NP_DistanceFixed,
    NP_DistanceMin,
    NP_DistanceMax,
    NP_Putting,
    NP_GreenLevel,
    PT_DistanceMode,
    PT_DistanceFixed,
    PT_DistanceMin,
    PT_DistanceMax,
}
