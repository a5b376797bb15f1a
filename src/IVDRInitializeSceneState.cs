/*
 * Prepares the view before each shot. It finds the ball start, picks the shot image closest to it,
 * builds the shot cubemap at that image's position, places the shot camera and the ball there, and
 * then raises the scene events. A ShotDone event, heard only while the component is enabled, hands
 * control to the next-player state. That state transitions back here, so this runs once per shot.
 */
using System.Collections;
using UnityEngine;

public class IVDRInitializeSceneState : IVSceneState
{
    [SerializeField] private IVSceneState _nextPlayerState;
    [SerializeField, Space] private IVPracticeSceneManager _sceneManager;
    [SerializeField] private IVCubemapController _cubemapController;
    [SerializeField] private Camera _shotCam;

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
        IVGameData.BallStartPosition = _sceneManager.FindBallStartPosition();

        string shotImagePath = _sceneManager.GetClosestImage(IVGameData.BallStartPosition, _sceneManager.ShotImageList);
        Vector3 shotCubePosition = _sceneManager.ImagePathToVector3(shotImagePath);

        // The camera is moved only after the nested cubemap coroutine has finished.
        yield return _cubemapController.SetupShotCubemap(shotImagePath, shotCubePosition, true);
        _shotCam.transform.position = shotCubePosition;
        _shotCam.transform.localEulerAngles = new Vector3(5, -90, 0);

        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.BallStartPosition;

        // SceneLoaded fires once per component instance, while InitializedScene below fires on
        // every run.
        if (_isSceneLoaded == false)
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
}
