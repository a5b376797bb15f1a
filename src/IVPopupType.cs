/// <summary>
/// Where IVPopupManager puts a popup: Auto (modal window, else main canvas), CameraPopup (modal
/// window), MainCanvas (main canvas).
/// </summary>
public enum IVPopupType
{
    Auto,
    CameraPopup,
    MainCanvas,
}
