/*
 * Replays the previous shot. On every ShotDone it snapshots the ball start position, the hole cup
 * position and the target distance. When the state runs, it resets _player for a fresh tee shot,
 * restores that snapshot and moves on to _initializedSceneState. The listener lives from Awake to
 * OnDestroy, so snapshots are taken whichever state is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVNP3DSetupPrevShotState : IVSceneState
{
    [SerializeField] IVSceneState _initializedSceneState;
    [Space]
    [SerializeField] IVPlayerInfoSO _player;
    [SerializeField] IVNearPin3DSceneManager _sceneManager;

    private float _previousTargetDistance;
    private Vector3 _previousBallStartPosition;
    private Vector3 _previousHolecupPosition;

    protected override void Awake()
    {
        base.Awake();    
        IVGameEvent.AddListener(IVGameEventEnum.ShotDone, OnShotDone);
    }
    protected void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotDone, OnShotDone);
    }

    private void OnShotDone()
    {
        _previousBallStartPosition = IVGameData.BallStartPosition;
        _previousHolecupPosition = IVGameData.HolecupPosition;
        _previousTargetDistance = _sceneManager.TargetDistance;
    }

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.CurrentPlayer = _player;
        IVGameData.CurrentPlayer.isTeeShot = true;
        // SetPlayer is raised before holeEnd, isPutt and shotCount are reset, so its listeners
        // still see the earlier values of those three fields.
        IVGameEvent.RaiseEvent(IVGameEventEnum.SetPlayer);

        IVGameData.CurrentPlayer.holeEnd = false;
        IVGameData.CurrentPlayer.isPutt = false;
        IVGameData.CurrentPlayer.shotCount = 0;

        // Before any shot has finished, these are the field defaults: zero vectors and a zero
        // distance.
        IVGameData.BallStartPosition = _previousBallStartPosition;
        IVGameData.HolecupPosition = _previousHolecupPosition;
        _sceneManager.TargetDistance = _previousTargetDistance;

        _stateMachine.TransitionTo(_initializedSceneState);
        yield break;
    }
}
