/*
 * Setting any of the five values through its property stores it first, then calls that value's
 * listeners with the value and whether it lies in range. An out-of-range value is still stored, so
 * readers of the properties can see it. BackSpin and SideSpin have ranges but no stored property,
 * so only the static range queries reach them.
 */
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// The shot the device (or the debug panel) sends: ball speed (m/s), launch angle, direction,
/// spin rate (rpm) and spin axis (degrees). Each set checks the value against the range a shot
/// can have and tells that value's listeners (value, isValid).
/// </summary>
public class IVShotData
{
    #region range
    /// <summary>
    /// Ranges include both ends. A kind missing from this table makes GetMin, GetMax and IsValid
    /// throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<ShotDataEnum, (float min, float max)> _ranges = new Dictionary<ShotDataEnum, (float min, float max)>
    {
        { ShotDataEnum.Speed, (0.5f, 90f) },
        { ShotDataEnum.Angle, (-10f, 60f) },
        { ShotDataEnum.Direction, (-45f, 45f) },
        { ShotDataEnum.SpinRate, (0f, 12000f) },
        { ShotDataEnum.SpinAxis, (-90f, 90f) },
        { ShotDataEnum.BackSpin, (-12000f, 12000f) },
        { ShotDataEnum.SideSpin, (-12000f, 12000f) },
    };

    public static float GetMin(ShotDataEnum data) => _ranges[data].min;
    public static float GetMax(ShotDataEnum data) => _ranges[data].max;

    public static bool IsValid(ShotDataEnum data, float value)
    {
        // Example: Speed 90 is valid and 90.1 is not. A NaN value fails both comparisons, so it is
        // invalid.
        return value >= GetMin(data) && value <= GetMax(data);
    }
    #endregion

    #region event
    private readonly Dictionary<ShotDataEnum, UnityAction<float, bool>> _listeners = new Dictionary<ShotDataEnum, UnityAction<float, bool>>();

    public void AddListener(ShotDataEnum data, UnityAction<float, bool> listener)
    {
        _listeners.TryGetValue(data, out UnityAction<float, bool> listeners);
        // For a new key TryGetValue leaves listeners null, and null plus a delegate is that
        // delegate, so the first add works. Adding the same listener twice makes it run twice per
        // set.
        _listeners[data] = listeners + listener;
    }

    public void RemoveListener(ShotDataEnum data, UnityAction<float, bool> listener)
    {
        if (_listeners.TryGetValue(data, out UnityAction<float, bool> listeners))
        {
            // Removing the last listener leaves a null entry, which Notify's null-conditional call
            // skips.
            _listeners[data] = listeners - listener;
        }
    }

    private void Notify(ShotDataEnum data, float value)
    {
        if (_listeners.TryGetValue(data, out UnityAction<float, bool> listeners))
        {
            listeners?.Invoke(value, IsValid(data, value));
        }
    }
    #endregion

    #region values
    private float _speed;
    private float _angle;
    private float _direction;
    private float _spinRate;
    private float _spinAxis;

    public float Speed { get => _speed; set { _speed = value; Notify(ShotDataEnum.Speed, value); } }
    public float Angle { get => _angle; set { _angle = value; Notify(ShotDataEnum.Angle, value); } }
    public float Direction { get => _direction; set { _direction = value; Notify(ShotDataEnum.Direction, value); } }
    public float SpinRate { get => _spinRate; set { _spinRate = value; Notify(ShotDataEnum.SpinRate, value); } }
    public float SpinAxis { get => _spinAxis; set { _spinAxis = value; Notify(ShotDataEnum.SpinAxis, value); } }
    #endregion
}
