/*
 * Makes the serialized player the current one for a tee shot aimed at the shared target position,
 * settles its club, raises SetPlayer and hands control to the initialized-scene state, all within
 * one coroutine step.
 */
using System.Collections;
using UnityEngine;

public class IVDR3DSetupNextPlayerState : IVSceneState
{
    [SerializeField] private IVSceneState _initializedSceneState;
    [SerializeField, Space] private IVPlayerInfoSO _player;

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.CurrentPlayer = _player;

        IVGameData.CurrentPlayer.isTeeShot = true;
        IVGameData.CurrentPlayer.targetPos = IVGameData.TargetPosition;
        
        // A player with no club yet gets one chosen automatically; otherwise the club it already
        // holds is applied again.
        if (IVGameData.CurrentPlayer.currentClub == null)
        {
            IVGameData.CurrentPlayer.SetClubAuto(500f);
        }
        else
        {
            IVGameData.CurrentPlayer.SetClub(IVGameData.CurrentPlayer.currentClub);
        }

        IVGameEvent.RaiseEvent(IVGameEventEnum.SetPlayer);
        _stateMachine.TransitionTo(_initializedSceneState);
        yield break;
    }
}
