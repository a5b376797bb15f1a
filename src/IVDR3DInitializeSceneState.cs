using System.Collections;
using UnityEngine;

/// <summary>
/// Puts the ball on the 3D range's tee and the shot camera behind it toward the target, then waits
/// for the shot to finish before readying the player again.
/// </summary>
public class IVDR3DInitializeSceneState : IVSceneState
{
    [SerializeField] private IVSceneState _nextPlayerState;
    [SerializeField, Space] private Transform _tee;
    [SerializeField] private Camera _shotCam;
    [SerializeField] private GameObject _onemesh;
    [SerializeField] private float _cameraDistance = 3f;
    [SerializeField] private float _cameraHeight = 1.5f;

    private bool _isSceneLoaded;

    protected override void OnEnable()
    {
        IVGameEvent.AddListener(IVGameEventEnum.ShotDone, OnShotDone);
        base.OnEnable();
    }

    protected virtual void OnDisable()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotDone, OnShotDone);
    }

    public override IEnumerator HandleCoroutine()
    {
        // The range ground is registered once, before the ball is put on it.
        if (!_isSceneLoaded)
        {
            IVFieldChecker.SetHoleOneMesh(_onemesh);
        }
        IVGameData.BallStartPosition = IVUtil.GetFieldBallPosition(_tee.position);
        IVGameData.CurrentPlayer.stopBallPos = IVGameData.BallStartPosition;
        IVGameData.CurrentPlayer.ball.SetActive(true);
        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.BallStartPosition;

        // Behind the ball on the ground line from the target, turned toward the target, keeping
        // only its yaw so the view stays level.
        var toTarget = IVGameData.TargetPosition - IVGameData.BallStartPosition;
        var direction = new Vector3(toTarget.x, 0f, toTarget.z).normalized;
        _shotCam.transform.position = IVGameData.BallStartPosition - direction * _cameraDistance + Vector3.up * _cameraHeight;
        _shotCam.transform.LookAt(IVGameData.TargetPosition);
        _shotCam.transform.localEulerAngles = new Vector3(0, _shotCam.transform.localEulerAngles.y, 0);

        // SceneLoaded is raised only on the first pass; InitializedScene on every pass.
        if (!_isSceneLoaded)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.SceneLoaded);
            _isSceneLoaded = true;
        }
        IVGameEvent.RaiseEvent(IVGameEventEnum.InitializedScene);
        yield break;
    }

    /// <summary>
    /// Each finished shot loops back to the player setup state, which returns here.
    /// </summary>
    private void OnShotDone()
    {
        _stateMachine.TransitionTo(_nextPlayerState);
    }
}
