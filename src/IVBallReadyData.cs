using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Ball status as the device last reported it; listeners hear each report with the ball position
/// (sensor coordinates).
/// </summary>
public class IVBallReadyData
{
    private UnityAction<IVBallReadyStatus, Vector3> _onValueChanged;

    public IVBallReadyStatus Status { get; private set; } = IVBallReadyStatus.NoFound;

    public void AddListener(UnityAction<IVBallReadyStatus, Vector3> listener)
    {
        _onValueChanged += listener;
    }

    public void RemoveListener(UnityAction<IVBallReadyStatus, Vector3> listener)
    {
        _onValueChanged -= listener;
    }

    /// <summary>
    /// Sets the status and notifies the listeners with status and position, also when nothing
    /// changed, since each report of the device counts.
    /// </summary>
    public void Set(IVBallReadyStatus status, Vector3 position)
    {
        Status = status;
        _onValueChanged?.Invoke(status, position);
    }
}
