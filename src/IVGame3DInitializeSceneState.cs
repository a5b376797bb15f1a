/*
 * Prepares the 3D view for the current player's shot, then reacts to game events while it is the
 * active state. Enabling the object subscribes to the shot-done, mulligan and target-rotation
 * events, and the base state then runs HandleCoroutine. HandleCoroutine copies the player's stop
 * and target positions into IVGameData, aims the shot camera, places the ball and waits for the
 * hole assets before raising the scene events. A finished shot either goes to replay or settles
 * the ball and picks the next camera mode before the next-player state.
 */
using System.Collections;
using UnityEngine;

public class IVGame3DInitializeSceneState : IVSceneState
{
    [SerializeField]
    protected IVSceneState _nextPlayerState;
    [SerializeField]
    protected IVSceneState _replayState;
    [Space]
    [SerializeField]
    protected Camera _shotCam;

    [SerializeField]
    private IVHoleAsset3DController _holeAsset3DController;

    protected int _prevRotateDirection;

    public const float GREEN_DISTANCE = 7.5f;
    private bool _isSceneLoaded;

    /// <summary>
    /// The listeners are added before base.OnEnable starts HandleCoroutine, and OnDisable removes
    /// them again, so only an active instance reacts.
    /// </summary>
    protected override void OnEnable()
    {
        IVGameEvent.AddListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameEvent.AddListener(IVGameEventEnum.Mulligan, OnMulligan);
        IVGameEvent.AddListener(IVGameEventEnum.TargetRotated, OnTargetRotated);

        base.OnEnable();
    }

    protected virtual void OnDisable()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameEvent.RemoveListener(IVGameEventEnum.Mulligan, OnMulligan);
        IVGameEvent.RemoveListener(IVGameEventEnum.TargetRotated, OnTargetRotated);
    }

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.BallStartPosition = IVGameData.CurrentPlayer.stopBallPos;
        IVGameData.TargetPosition = IVGameData.CurrentPlayer.targetPos;
        Debug.Log($"BallStartPosition({IVGameData.BallStartPosition}), TargetPosition({IVGameData.TargetPosition})");
        // TargetDirection is the whole-degree yaw from the ball to the target. For example, a
        // target straight along +X from the ball gives 90.
        IVGameData.TargetDirection = Mathf.RoundToInt(Quaternion.LookRotation(IVGameData.TargetPosition - IVGameData.BallStartPosition, Vector3.up).eulerAngles.y);
        // The rotation is reset for each new shot, so the camera starts aimed straight at the
        // target.
        IVGameData.RotateDirection = 0;
        _prevRotateDirection = 0;

        // In cubemap mode the camera stands 1.7 units above the ball and faces the target with
        // pitch and roll zeroed; otherwise IV360Controller places it from the target yaw.
        if (IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            _shotCam.transform.position = IVGameData.BallStartPosition + Vector3.up * 1.7f;
            _shotCam.transform.LookAt(IVGameData.CurrentPlayer.targetPos);
            _shotCam.transform.localEulerAngles = new Vector3(0, _shotCam.transform.localEulerAngles.y, 0);

        }
        else
        {
            IV360Controller.Set360CameraPos(_shotCam, IVGameData.TargetDirection);
        }

        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.CurrentPlayer.stopBallPos;

        yield return new WaitUntil(() => _holeAsset3DController.CheckSetDone());

        yield return null;
        // SceneLoaded is raised only on the first run of this component, and IVLoadingSystem uses
        // it to finish its progress bar. InitializedScene is raised on every run.
        if(!_isSceneLoaded)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.SceneLoaded);
            _isSceneLoaded = true;
        }
        IVGameEvent.RaiseEvent(IVGameEventEnum.InitializedScene);
    }

    protected void OnShotDone()
    {
        StartCoroutine(ShotDone());
    }

    protected IEnumerator ShotDone()
    {
        // A pending replay takes priority; the replay state clears NeedReplay and moves to its own
        // next state.
        if (IVGameData.NeedReplay)
        {
            _stateMachine.TransitionTo(_replayState);
            yield break;
        }

        if(IVGameData.CurrentPlayer.holeEnd)
        {
            IVGameData.CurrentPlayer.ball.SetActive(false);
        }
        else
        {
            Vector3 point = IVGameData.CurrentPlayer.stopBallPos;
            // The height callback sets point.y to the field height plus the ball radius, so the
            // stored stop position sits on the ground.
            IVFieldChecker.GetFieldMask(point, height =>
            {
                point.y = height + IVGlobalConstants.IV_BALL_RADIUS;
            });
            IVGameData.CurrentPlayer.stopBallPos = point;
            // The cubemap view is used only when the ball is off the green and more than 7.5 from
            // it. For example, a ball 7.4 away on the fairway keeps the 360 camera.
            IVGameData.CurrentPlayer.nextShotUseCubemap = !IVUtil.CheckOnGreen(IVGameData.CurrentPlayer.BallFieldInfo.MaskType)
                                                            && _holeAsset3DController.GetDistanceGreenTo(IVGameData.CurrentPlayer.stopBallPos) > GREEN_DISTANCE;
        }

        yield return IVYieldInstructionCache.WaitForSeconds(1f);

        _stateMachine.TransitionTo(_nextPlayerState);
    }

    /// <summary>
    /// A mulligan skips both the replay check and the ball settling.
    /// </summary>
    protected virtual void OnMulligan()
    {
        _stateMachine.TransitionTo(_nextPlayerState);
    }

    protected void OnTargetRotated()
    {
        // Any jump larger than one step becomes a single step in the opposite direction. For
        // example, going from 0 to 10 gives -1, and going from 10 to 0 gives +1.
        int gap = IVGameData.RotateDirection - _prevRotateDirection;

        if (gap > 1)
        {
            gap = -1;
        }
        else if (gap < -1)
        {
            gap = 1;
        }

        _prevRotateDirection = IVGameData.RotateDirection;
        
        // Cubemap mode turns the camera by gap degrees relative to its current yaw, while 360 mode
        // recomputes the view from the absolute TargetDirection plus RotateDirection.
        if(IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            _shotCam.transform.eulerAngles = new Vector3(_shotCam.transform.eulerAngles.x, _shotCam.transform.eulerAngles.y + gap, _shotCam.transform.eulerAngles.z);
        }
        else 
        {
            IV360Controller.Set360CameraPos(_shotCam, IVGameData.TargetDirection + IVGameData.RotateDirection);
        }
    }
}
