/*
 * Runs one scene state at a time by toggling the states' GameObjects. Initialize activates the
 * initial state. TransitionTo ignores a request for the current state; otherwise it deactivates
 * that state, waits one frame, then activates the next one.
 */
using System.Collections;
using UnityEngine;

public class IVSceneStateMachine : MonoBehaviour
{
    [SerializeField]
    private IVSceneState _initState;

    public IVSceneState CurrentState { get; private set; }

    public void Initialize()
    {
        CurrentState = _initState;
        CurrentState.gameObject.SetActive(true);
    }

    public void TransitionTo(IVSceneState nextState)
    {
        if (CurrentState == nextState)
        {
            return;
        }

        StartCoroutine(TransitionCoroutine(nextState));
    }

    private IEnumerator TransitionCoroutine(IVSceneState nextState)
    {
        // Deactivating the old state's object stops its coroutines before the new state's OnEnable
        // starts its own HandleCoroutine.
        CurrentState.gameObject.SetActive(false);
        yield return null;
        CurrentState = nextState;
        CurrentState.gameObject.SetActive(true);
    }
}
