/// <summary>
/// A popup on IVPopupManager's stack, which the Back key can close.
/// </summary>
public interface IClose
{
    void Close();
}
