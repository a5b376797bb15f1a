/*
 * Starts a fresh near-pin shot: it resets the player's per-hole flags and shot count, has the
 * scene manager place the ball and hole cup, and hands control to the initialize state.
 */
using System.Collections;
using UnityEngine;

public class IVNP3DSetupNextShotState : IVSceneState
{
    [SerializeField] private IVSceneState _initializedSceneState;
    [Space]
    [SerializeField] private IVPlayerInfoSO _player;
    [SerializeField] private IVNearPin3DSceneManager _sceneManager;

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.CurrentPlayer = _player;
        IVGameData.CurrentPlayer.isTeeShot = true;
        IVGameEvent.RaiseEvent(IVGameEventEnum.SetPlayer);
        IVGameData.CurrentPlayer.holeEnd = false;
        IVGameData.CurrentPlayer.isPutt = false;
        IVGameData.CurrentPlayer.shotCount = 0;

        // Must run before SetBallAndHolePosition, which places the ball TargetDistance away from
        // the hole cup.
        _sceneManager.FindTargetDistance();
        IVGameData.BallStartPosition = _sceneManager.SetBallAndHolePosition();
        

        _stateMachine.TransitionTo(_initializedSceneState);
        yield break;
    }
}
