/// <summary>
/// Where a ball lies: the surface kind, and whether that is out of bounds (also off every surface)
/// or a hazard.
/// </summary>
public struct IVBallFieldInfo
{
    public IVFieldChecker.MaskType MaskType { get; }
    public bool IsOB { get; }
    public bool IsHazard { get; }

    public IVBallFieldInfo(IVFieldChecker.MaskType maskType)
    {
        MaskType = maskType;
        IsOB = maskType == IVFieldChecker.MaskType.MT_OB || maskType == IVFieldChecker.MaskType.MT_NONE;
        IsHazard = maskType == IVFieldChecker.MaskType.MT_HAZARD;
    }
}
