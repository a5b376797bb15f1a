/*
 * Sets _player up to putt from where its ball stopped: the start position becomes stopBallPos, the
 * target distance is recomputed to the hole cup, and the state moves to _initializedSceneState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVNP3DSetupPuttShotState : IVSceneState
{
    [SerializeField] IVSceneState _initializedSceneState;
    [Space]
    [SerializeField] IVPlayerInfoSO _player;
    [SerializeField] IVNearPin3DSceneManager _sceneManager;

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.CurrentPlayer = _player;
        IVGameData.CurrentPlayer.isTeeShot = true;
        // SetPlayer listeners see isTeeShot as true; the putt flags are applied only after the
        // event.
        IVGameEvent.RaiseEvent(IVGameEventEnum.SetPlayer);        

        IVGameData.CurrentPlayer.isTeeShot = false;
        IVGameData.CurrentPlayer.isPutt = true;

        IVGameData.BallStartPosition = IVGameData.CurrentPlayer.stopBallPos;
        // World distances are already in meters, as TargetDistance is in every unit setting.
        _sceneManager.TargetDistance = IVUtil.DistanceXZ(IVGameData.BallStartPosition, IVGameData.HolecupPosition);


        _stateMachine.TransitionTo(_initializedSceneState);
        yield break;
    }
}
