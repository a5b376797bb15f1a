using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Ball status and ball position (sensor coordinates) as the device last reported them.
/// </summary>
public class IVBallReadyData
{
    private UnityAction<IVBallReadyStatus, Vector3> _onValueChanged;

    public IVBallReadyStatus Status { get; private set; } = IVBallReadyStatus.NoFound;
    public Vector3 Position { get; private set; }

    public void AddListener(UnityAction<IVBallReadyStatus, Vector3> listener)
    {
        _onValueChanged += listener;
    }

    public void RemoveListener(UnityAction<IVBallReadyStatus, Vector3> listener)
    {
        _onValueChanged -= listener;
    }

    /// <summary>
    /// Sets status and position and notifies the listeners, also when nothing changed, since each
    /// report of the device counts.
    /// </summary>
    public void Set(IVBallReadyStatus status, Vector3 position)
    {
        Status = status;
        Position = position;
        _onValueChanged?.Invoke(status, position);
    }
}
