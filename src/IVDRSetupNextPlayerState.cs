/*
 * Makes the serialized player current for a tee shot at the shared target and settles its club. It
 * then raises SetPlayer and returns to the initialize-scene state, whose ShotDone handler leads
 * back here.
 */
using System.Collections;
using UnityEngine;

public class IVDRSetupNextPlayerState : IVSceneState
{
    [SerializeField] private IVSceneState _initailizeSceneState;
    [SerializeField, Space] private IVPlayerInfoSO _player;

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.CurrentPlayer = _player;
        
        IVGameData.CurrentPlayer.isTeeShot = true;
        IVGameData.CurrentPlayer.targetPos = IVGameData.TargetPosition;
        
        // Without a current club, one is picked automatically; otherwise the held club is applied
        // again.
        if (IVGameData.CurrentPlayer.currentClub == null)
        {
            IVGameData.CurrentPlayer.SetClubAuto(500f);
        }
        else
        {
            IVGameData.CurrentPlayer.SetClub(IVGameData.CurrentPlayer.currentClub);
        }

        IVGameEvent.RaiseEvent(IVGameEventEnum.SetPlayer);
        _stateMachine.TransitionTo(_initailizeSceneState);
        yield break;
    }
}
