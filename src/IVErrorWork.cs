/// <summary>
/// The work that failed, shown with an error.
/// </summary>
public enum IVErrorWork
{
    SpendCredit,
    Download,
    LoadAsset,
    Compatibility,
}
