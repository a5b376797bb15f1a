using UnityEngine;

/// <summary>
/// Marks a scene's main canvas (popups without a modal window, the debug panel in graphic mode).
/// </summary>
public class IVMainCanvas : MonoBehaviour
{
}
