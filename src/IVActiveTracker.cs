/*
 * Logs the object's name and a captured call stack each time this component is enabled or
 * disabled.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class IVActiveTracker : MonoBehaviour
{
    private void OnEnable()
    {
        Debug.Log($"{nameof(IVActiveTracker)}: {name} was enabled at:\n{new StackTrace()}");
    }

    private void OnDisable()
    {
        Debug.Log($"{nameof(IVActiveTracker)}: {name} was disabled at:\n{new StackTrace()}");
    }
}
