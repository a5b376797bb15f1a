using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Frame timings for the debug panel, in milliseconds per frame.
/// </summary>
public class IVDebugLogger : MonoBehaviour
{
    #region Fields
    private TimeSpan _lastProcessorTime;

    /// <summary>
    /// Processor time the program used during the last frame.
    /// </summary>
    public float CPUTime { get; private set; }

    /// <summary>
    /// Time a graphics card spent on the last frame: 0, as nothing is drawn on one here.
    /// </summary>
    public float GPUTime => 0f;
    #endregion

    #region Unity Methods
    private void Start()
    {
        _lastProcessorTime = GetProcessorTime();
    }

    private void Update()
    {
        TimeSpan processorTime = GetProcessorTime();
        CPUTime = (float)(processorTime - _lastProcessorTime).TotalMilliseconds;
        _lastProcessorTime = processorTime;
    }
    #endregion

    #region Private Methods
    private static TimeSpan GetProcessorTime()
    {
        using (var process = Process.GetCurrentProcess())
        {
            return process.TotalProcessorTime;
        }
    }
    #endregion
}
