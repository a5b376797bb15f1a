/*
 * Base scene manager: Start initializes the state machine, and OnDestroy resets the shared game
 * data, raises ExitGame and frees unused assets and memory.
 */
using System;
using UnityEngine;

public abstract class IVSceneManager : MonoBehaviour
{
    [SerializeField]
    protected IVSceneStateMachine _stateMachine;
    [SerializeField]
    protected Camera _shotCam;

    protected virtual void OnDestroy()
    {
        IVGameData.Reset();

        IVGameEvent.RaiseEvent(IVGameEventEnum.ExitGame);
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    protected virtual void Start()
    {
        _stateMachine.Initialize();
    }
}
