/*
 * Putting practice manager. The ball starts at a fixed spot. The target distance comes from the PT
 * settings in feet or other units. The hole cup is placed on a diagonal from the ball. After each
 * simulated shot, a bound cubemap image is chosen by distance band.
 */
using UnityEngine;

public class IVPuttingSceneManager : IVPracticeSceneManager
{
    [Space]
    [SerializeField] private IVPlayerInfoSO _player;

    private int _distanceStep = 0;
    private int _previousRandom;
    private float _targetDistance;

    protected virtual void Awake()
    {
        _player.Init(_shotCam);
        _player.ivShot.useLevelBonus = false;
        _player.ivShot.useShotPanelty = false;
        IVGameEvent.AddListener(IVGameEventEnum.ShotSimulated, OnShotSimulated);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.PT_DistanceMax, OnDistanceSettingChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotSimulated, OnShotSimulated);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.PT_DistanceMax, OnDistanceSettingChanged);
    }

    public override Vector3 FindBallStartPosition()
    {
        return new Vector3(94.2245f, 9.368f, 83.6348f);
    }

    public void SetupTargetDistance()
    {
        // YardFeet counts from 5 in steps of 5 (feet); the other units count from 2 in steps of 1.
        // Example: fixed index 3 gives 20 ft, or 5 in the other units.
        float baseDistance = IVGameSettingManager.DistanceUnit == DistanceUnitOption.YardFeet ? 5 : 2;
        float stepDistance = IVGameSettingManager.DistanceUnit == DistanceUnitOption.YardFeet ? 5 : 1;

        _targetDistance = 0;

        if (IVGameSettingManager.PT_DistanceMode == DistanceModeOption.Fixed)
        {
            _targetDistance = baseDistance + stepDistance * IVGameSettingManager.PT_DistanceFixed;
        }
        else if (IVGameSettingManager.PT_DistanceMode == DistanceModeOption.Increased)
        {
            var min = IVGameSettingManager.PT_DistanceMin;
            var max = IVGameSettingManager.PT_DistanceMax;

            // Wraps before use. Example: min 2 and max 4 give 2, 3, 4 and then 2 again.
            if (min + _distanceStep > max)
            {
                _distanceStep = 0;
            }

            _targetDistance = baseDistance + stepDistance * (min + _distanceStep++);
        }
        else if (IVGameSettingManager.PT_DistanceMode == DistanceModeOption.Random)
        {
            int min = IVGameSettingManager.PT_DistanceMin;
            int max = IVGameSettingManager.PT_DistanceMax;

            // Equal bounds skip the reroll loop, which could never find a value different from the
            // last one.
            if (min == max)
            {
                _targetDistance = baseDistance + stepDistance * max;
            }
            else
            {
                int value;
                do
                {
                    value = Random.Range(min, max + 1);
                } while (value == _previousRandom);

                _previousRandom = value;

                _targetDistance = baseDistance + stepDistance * value;
            }
        }

        // YardYard converts the value as yards, YardFeet as feet; any other unit is used
        // unchanged.
        if (IVGameSettingManager.DistanceUnit == DistanceUnitOption.YardYard)
        {
            _targetDistance = IVUtil.YardToMeter(_targetDistance);
        }
        else if (IVGameSettingManager.DistanceUnit == DistanceUnitOption.YardFeet)
        {
            _targetDistance = IVUtil.FeetToMeter(_targetDistance);
        }

        // The direction (1,0,1) normalized points 45° between +X and +Z.
        var dir = Vector3.right;
        dir += Vector3.forward;
        dir = dir.normalized;

        IVGameData.HolecupPosition = IVGameData.BallStartPosition + dir * _targetDistance;
        var tempPos = IVGameData.HolecupPosition;
        // Drops the cup onto the ground height at its XZ position.
        IVFieldChecker.GetFieldMask(tempPos, (height) => tempPos.y = height);
        IVGameData.HolecupPosition = tempPos;
        IVGameData.TargetPosition = IVGameData.HolecupPosition;
        IVGameData.CurrentPlayer.targetPos = IVGameData.TargetPosition;
    }

    protected override Vector3 FindBoundCameraPosition(Vector3 ballStartPosition, Vector3 ballTargetPosition, Vector3 carryPosition)
    {
        // Uses the distance minus 2, clamped at 0, and picks the highest threshold not above it.
        // Example: 7.5 becomes 5.5, which gives index 1. A value of 0 always matches, so the index
        // never goes below 0. The index is used directly in BoundImageList, so that list must be
        // ordered by band and hold at least five entries.
        float[] distanceThresholds = new float[] { 0, 3, 6, 9, 12 };

        var thresholdIndex = distanceThresholds.Length - 1;

        for (; thresholdIndex >= 0; thresholdIndex--)
        {
            if (Mathf.Max(_targetDistance - 2, 0) >= distanceThresholds[thresholdIndex])
            {
                break;
            }
        }

        return ImagePathToVector3(BoundImageList[thresholdIndex]);
    }


    protected void OnShotSimulated()
    {
        var boundCameraPosition = FindBoundCameraPosition(IVGameData.BallStartPosition, IVGameData.TargetPosition, IVGameData.SimulationResult.CarryPosition);
        // The band position is matched again to the nearest image name, so the cubemap path and
        // its position come from the same entry.
        var closestBoundPath = GetClosestImage(boundCameraPosition, BoundImageList);
        boundCameraPosition = ImagePathToVector3(closestBoundPath);
        StartCoroutine(_cubemapController.SetupBoundCubemap(closestBoundPath, boundCameraPosition, true));
    }

    private void OnDistanceSettingChanged(object setting)
    {
        // Any change to a PT distance setting restarts the increased-mode sequence from min.
        _distanceStep = 0;
    }
}
