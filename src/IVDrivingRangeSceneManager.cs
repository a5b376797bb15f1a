/*
 * Configures the driving range with a fixed target and zero wind. The player is prepared with
 * level bonus and shot penalty off, and the ball starts from a fixed point resolved onto the
 * field. After each simulated shot it builds a cubemap for the landing view, and it unsubscribes
 * on destroy.
 */
using UnityEngine;

public class IVDrivingRangeSceneManager : IVPracticeSceneManager
{
    [SerializeField] private IVPlayerInfoSO _player;

    protected virtual void Awake()
    {
        IVGameData.TargetPosition = new Vector3(165.500f, 10.000f, 347.000f);
        IVGameData.WindSpeed = 0f;
        _player.Init(_shotCam);
        _player.ivShot.useLevelBonus = false;
        _player.ivShot.useShotPanelty = false;
        IVGameEvent.AddListener(IVGameEventEnum.ShotSimulated, OnShotSimulated);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotSimulated, OnShotSimulated);
    }

    public override Vector3 FindBallStartPosition()
    {
        return IVUtil.GetFieldBallPosition(new Vector3(431.99f, 9.42f, 347f));
    }

    protected void OnShotSimulated()
    {
        if (!IVGameData.IsDataMode)
        {
            // Outside data mode, the bound camera point is derived from the start, target and
            // carry positions. It is then snapped to the closest listed image and to that image's
            // own coordinates, and the cubemap coroutine starts without being awaited.
            var boundPosition = FindBoundCameraPosition(IVGameData.BallStartPosition, IVGameData.TargetPosition, IVGameData.SimulationResult.CarryPosition);
            var boundImagePath = GetClosestImage(boundPosition, BoundImageList);
            boundPosition = ImagePathToVector3(boundImagePath);
            StartCoroutine(_cubemapController.SetupBoundCubemap(boundImagePath, boundPosition, true));
        }
    }
}
