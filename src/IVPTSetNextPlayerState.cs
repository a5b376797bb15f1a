/*
 * Makes _player the current player, sets it up for putting, picks a club automatically, announces
 * the player and returns to _initailizeSceneState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVPTSetNextPlayerState : IVSceneState
{
    [SerializeField] IVSceneState _initailizeSceneState;
    [Space]
    [SerializeField] IVPlayerInfoSO _player;

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.CurrentPlayer = _player;

        _player.isTeeShot = false;
        _player.isPutt = true;

        IVGameData.CurrentPlayer.SetClubAuto(2.0f);
        // SetPlayer is raised after the putt flags and the club are set, so its listeners see
        // them.
        IVGameEvent.RaiseEvent(IVGameEventEnum.SetPlayer);

        _stateMachine.TransitionTo(_initailizeSceneState);
        yield break;
    }
}
