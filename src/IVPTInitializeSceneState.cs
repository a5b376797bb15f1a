/*
 * Prepares each putting attempt. HandleCoroutine picks the ball start position and target
 * distance, loads the cubemap image closest to the ball, places the shot camera and the ball, then
 * raises InitializedScene. Finishing a shot or changing any of the four distance settings sends
 * the state machine to _nextPlayerState; those listeners exist only while the component is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVPTInitializeSceneState : IVSceneState
{
    [SerializeField] IVSceneState _nextPlayerState;
    [Space]
    [SerializeField] IVPuttingSceneManager _sceneManager;
    [SerializeField] IVCubemapController _cubemapController;
    [SerializeField] Camera _shotCam;

    private int _distanceStep;
    private int _previousRandom;
    private float _targetDistance;
    private bool _isSceneLoaded;

    protected override void OnEnable()
    {
        base.OnEnable();
        IVGameEvent.AddListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceMax, OnDistanceSettingChanged);
    }
    protected virtual void OnDisable()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceMax, OnDistanceSettingChanged);
    }

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.BallStartPosition = _sceneManager.FindBallStartPosition();
        _sceneManager.SetupTargetDistance();
      
        // This is computed after SetupTargetDistance, using the hole cup position as it stands at
        // that point.
        IVGameData.CurrentPlayer.remainDistance = IVUtil.DistanceXZ(IVGameData.BallStartPosition, IVGameData.HolecupPosition);
        
        string shotCubeImagePath = _sceneManager.GetClosestImage(IVGameData.BallStartPosition, _sceneManager.ShotImageList);
        Vector3 shotCubePosition = _sceneManager.ImagePathToVector3(shotCubeImagePath);
        // The camera and the ball are placed only after the cubemap setup has finished.
        yield return _cubemapController.SetupShotCubemap(shotCubeImagePath, shotCubePosition, true);

        _shotCam.transform.position = shotCubePosition;
        // A fixed view: pitched 5 degrees and turned 45 degrees about the vertical axis.
        _shotCam.transform.localEulerAngles = new Vector3(5, 45, 0);

        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.BallStartPosition;

        // SceneLoaded is raised on the first run only, while InitializedScene is raised on every
        // run.
        if (!_isSceneLoaded)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.SceneLoaded);
            _isSceneLoaded = true;
        }
        IVGameEvent.RaiseEvent(IVGameEventEnum.InitializedScene);
    }

    protected void OnShotDone()
    {
        _stateMachine.TransitionTo(_nextPlayerState);
    }

    private void OnDistanceSettingChanged(object setting)
    {
        // The setting argument is ignored; a change to any of the four settings just triggers the
        // transition.
        _stateMachine.TransitionTo(_nextPlayerState);
    }
}
