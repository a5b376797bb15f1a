/*
 * Prepares each near-pin 3D shot: it aims at the hole cup, reuses or auto-selects a club, points
 * the shot camera at the ball and raises the scene events, then moves to another state on
 * shot-done, mulligan and setting-change events. _previousClub stores the club to reuse when the
 * next target distance equals the last one. _autoClub tells OnClubChanged whether a change came
 * from auto-selection, which it ignores, or from the player, which it records. The ClubChanged
 * listener stays attached from Awake to OnDestroy, so club picks are recorded even while the state
 * is disabled; the other listeners are attached only while it is enabled.
 */
using System.Collections;
using UnityEngine;

public class IVNP3DInitializeSceneState : IVSceneState
{
    [SerializeField] private IVSceneState _nextShotState;
    [SerializeField] private IVSceneState _puttShotState;
    [SerializeField] private IVSceneState _prevShotState;
    [Space]
    [SerializeField] private IVNearPin3DSceneManager _sceneManager;
    [SerializeField] private Camera _shotCam;

    private float _previousTargetDistance;
    private IVClubInfoSO _previousClub;
    private bool _isSceneLoaded;
    private bool _autoClub = true;

    protected override void Awake()
    {
        IVGameEvent.AddListener(IVGameEventEnum.ClubChanged, OnClubChanged);
        base.Awake();
    }

    protected void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ClubChanged, OnClubChanged);
    }

    protected override void OnEnable()
    {
        IVGameEvent.AddListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameEvent.AddListener(IVGameEventEnum.Mulligan, OnMulligan);
        IVGameEvent.AddListener(IVGameEventEnum.TargetRotated, OnTargetRotated);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceMax, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_Putting, OnPuttingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_GreenLevel, OnDistanceSettingChanged);
        base.OnEnable();
    }

    protected void OnDisable()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameEvent.RemoveListener(IVGameEventEnum.Mulligan, OnMulligan);
        IVGameEvent.RemoveListener(IVGameEventEnum.TargetRotated, OnTargetRotated);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceMax, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_Putting, OnPuttingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_GreenLevel, OnDistanceSettingChanged);
    }

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.TargetPosition = IVGameData.HolecupPosition;
        IVGameData.CurrentPlayer.targetPos = IVGameData.TargetPosition;
        IVGameData.CurrentPlayer.remainDistance = IVUtil.DistanceXZ(IVGameData.BallStartPosition, IVGameData.HolecupPosition);
        // Reuse needs an exactly equal distance, no putt, and a stored club. Example: the last
        // shot was set at 30 m and this one is also 30 m, so the stored club is restored.
        if (_sceneManager.TargetDistance == _previousTargetDistance && !IVGameData.CurrentPlayer.isPutt && _previousClub != null)
        {
            // if ball distance is same with previous ball distance, it use previous club
            IVGameData.CurrentPlayer.currentClub = _previousClub;
            // _autoClub is false at this point, so OnClubChanged stores the same club back into
            // _previousClub.
            IVGameEvent.RaiseEvent(IVGameEventEnum.ClubChanged);
        }
        else
        {
            // Set before SetClubAuto so that, if auto-selection raises ClubChanged, OnClubChanged
            // does not store it as the player's choice.
            _autoClub = true;
            IVGameData.CurrentPlayer.SetClubAuto(_sceneManager.TargetDistance);
        }

        // An auto-selected club for a new distance is the one kept until the player changes it.
        if(_previousClub == null || _autoClub && !IVGameData.CurrentPlayer.isPutt)
        {
            //_previousClub must be changed before at IVGameEventEnum.ClubChanged event
            _previousClub = IVGameData.CurrentPlayer.currentClub;
        }
        // From here on, ClubChanged events come from player picks, so OnClubChanged stores them in
        // _previousClub.
        _autoClub = false;
        // Heading is the yaw in whole degrees from the ball to the target, ignoring height.
        // Example: a target straight along +X gives 90.
        IVGameData.TargetDirection = Mathf.RoundToInt(Quaternion.LookRotation(IVGameData.TargetPosition - IVGameData.BallStartPosition, Vector3.up).eulerAngles.y);
        // Clears the player's rotation offset so that OnTargetRotated starts again from the new
        // base heading.
        IVGameData.RotateDirection = 0;
        IV360Controller.Set360CameraPos(_shotCam, IVGameData.TargetDirection);
        IVCameraWorkUtil.CameraViewLook(_shotCam, IVGameData.BallStartPosition, 0, 0.3f, 1);
        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.BallStartPosition;

        // SceneLoaded is raised only on this instance's first run; InitializedScene is raised on
        // every run.
        if (!_isSceneLoaded)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.SceneLoaded);
            _isSceneLoaded = true;
        }
        IVGameEvent.RaiseEvent(IVGameEventEnum.InitializedScene);
        // All setup runs in one pass, so the coroutine ends in the same frame.
        yield break;
    }

    private void OnClubChanged()
    {
        if(!_autoClub)
        {
            _previousClub = IVGameData.CurrentPlayer.currentClub;
        }
    }

    private void OnShotDone()
    {
        // Saved before leaving so that the next HandleCoroutine compares the new distance with the
        // one just played.
        _previousTargetDistance = _sceneManager.TargetDistance;
        if (_sceneManager.CheckSetPutt())
        {
            _stateMachine.TransitionTo(_puttShotState);
            return;
        }
        _stateMachine.TransitionTo(_nextShotState);
    }

    private void OnMulligan()
    {
        _stateMachine.TransitionTo(_prevShotState);
    }

    private void OnTargetRotated()
    {
        // Applies the player's rotation offset on top of the base heading, then aims the camera at
        // the ball again.
        IV360Controller.Set360CameraPos(_shotCam, IVGameData.TargetDirection + IVGameData.RotateDirection);
        IVCameraWorkUtil.CameraViewLook(_shotCam, IVGameData.BallStartPosition, 0, 0.3f, 1);
    }

    private void OnDistanceSettingChanged(object setting)
    {
        // A changed distance setting starts a new shot, and clearing the club forces
        // auto-selection for it.
        _stateMachine.TransitionTo(_nextShotState);
        _previousClub = null;
    }

    private void OnPuttingChanged(object setting)
    {
        // Acts only during a putt: the putt is abandoned and control returns to the previous shot
        // state.
        if (IVGameData.CurrentPlayer.isPutt)
            OnMulligan();
    }
}
