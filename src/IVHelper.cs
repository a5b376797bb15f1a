using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action later: after some game time or after some frames.
/// </summary>
public class IVHelper : SingletonMonoBehaviour<IVHelper>
{
    #region Public Methods
    /// <summary>
    /// Runs the action once the given game time has passed.
    /// </summary>
    public void WaitTimeAct(float seconds, Action action)
    {
        StartCoroutine(WaitTimeCoroutine(seconds, action));
    }

    /// <summary>
    /// Runs the action once the given number of frames has passed.
    /// </summary>
    public void WaitFrameAct(int frames, Action action)
    {
        StartCoroutine(WaitFrameCoroutine(frames, action));
    }
    #endregion

    #region Private Methods
    private IEnumerator WaitTimeCoroutine(float seconds, Action action)
    {
        yield return IVYieldInstructionCache.WaitForSeconds(seconds);
        action?.Invoke();
    }

    private IEnumerator WaitFrameCoroutine(int frames, Action action)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action?.Invoke();
    }
    #endregion
}
