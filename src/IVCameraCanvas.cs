using UnityEngine;

/// <summary>
/// Marks the canvas of the data-mode camera (the debug panel in data mode).
/// </summary>
public class IVCameraCanvas : MonoBehaviour
{
}
