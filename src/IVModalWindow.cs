using UnityEngine;

/// <summary>
/// Marks the modal window that popups open under first.
/// </summary>
public class IVModalWindow : MonoBehaviour
{
}
