using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared yield instructions, so coroutines do not allocate a new one at every wait.
/// </summary>
public static class IVYieldInstructionCache
{
    public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();

    private static readonly Dictionary<float, WaitForSeconds> _waitForSeconds = new Dictionary<float, WaitForSeconds>();

    /// <summary>
    /// One cached WaitForSeconds per duration.
    /// </summary>
    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        if (!_waitForSeconds.TryGetValue(seconds, out WaitForSeconds wait))
        {
            wait = new UnityEngine.WaitForSeconds(seconds);
            _waitForSeconds.Add(seconds, wait);
        }
        return wait;
    }
}
