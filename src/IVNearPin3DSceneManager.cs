/*
 * Runs the near-pin 3D distance and placement logic. It picks a target distance from the NP
 * settings, puts a random hole cup on the chosen green, and places the ball TargetDistance away on
 * fairway or rough. It also keeps per-shot player state updated from game events. DistanceStep
 * drives the increased mode, wraps around, and is stepped back on mulligans. _previousRandomValue
 * and _previousHolecupPosition stop consecutive shots from repeating a random distance or a nearby
 * cup spot. Greens is filled by the set-hole state and indexed by GreenNum. Each green collider is
 * enabled only around a distance query.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Random = UnityEngine.Random;

public class IVNearPin3DSceneManager : IVSceneManager
{
    private float _distanceStep = 0;
    private int _previousRandomValue;
    private Vector3 _previousHolecupPosition;
    /// <summary>
    /// Distance from the green beyond which OnSetPlayer flags the next shot to use a cubemap.
    /// </summary>
    public const float GREEN_DISTANCE = 7.5f;
    [HideInInspector] public GameObject[] Greens = new GameObject[3];
    [Space]
    [SerializeField] private IVPlayerInfoSO _player;

    public Vector3 StartPosition { get; set; }

    /// <summary>
    /// Maps green difficulty to an index into Greens: Medium is 0, Easy is 1, Hard is 2, and any
    /// other value falls back to 1.
    /// </summary>
    public static int GreenNum
    {
        get
        {
            switch (IVGameSettingManager.NP_GreenLevel)
            {
                case DifficultyLevelOption.Easy:
                    return 1;
                case DifficultyLevelOption.Medium:
                    return 0;
                case DifficultyLevelOption.Hard:
                    return 2;
                default:
                    return 1;
            }
        }
    }

    public float TargetDistance { get; set; }

    private float DistanceStep
    {
        get => _distanceStep;
        // Mathf.Repeat keeps the step in [0, length). Example: min 1 and max 3 give length
        // (3-1)*2+1 = 5, so steps run 0 to 4, and stepping back from 0 wraps to 4.
        set => _distanceStep = Mathf.Repeat(value, (IVGameSettingManager.NP_DistanceMax - IVGameSettingManager.NP_DistanceMin) * 2 + 1);
    }

    private bool PuttMode => IVGameSettingManager.NP_Putting == OnOffOption.On;

    protected void Awake()
    {
        _player.Init(_shotCam);

        IVGameData.WindSpeed = 0;
        _player.shotCount = 0;
        _player.ivShot.useLevelBonus = false;
        _player.ivShot.useShotPanelty = false;

        IVGameEvent.AddListener(IVGameEventEnum.SetPlayer, OnSetPlayer);
        IVGameEvent.AddListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.AddListener(IVGameEventEnum.BallStop, OnStopBall);
        IVGameEvent.AddListener(IVGameEventEnum.HoleIn, OnHoleIn);
        IVGameEvent.AddListener(IVGameEventEnum.Concede, OnConcede);
        IVGameEvent.AddListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameEvent.AddListener(IVGameEventEnum.Mulligan, OnMulligan);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_DistanceMax, OnDistanceSettingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_Putting, OnPuttingChanged);
        IVGameSettingManager.AddListener(IVGameSettingEnum.NP_GreenLevel, OnDistanceSettingChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        IVGameEvent.RemoveListener(IVGameEventEnum.SetPlayer, OnSetPlayer);
        IVGameEvent.RemoveListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.RemoveListener(IVGameEventEnum.BallStop, OnStopBall);
        IVGameEvent.RemoveListener(IVGameEventEnum.HoleIn, OnHoleIn);
        IVGameEvent.RemoveListener(IVGameEventEnum.Concede, OnConcede);
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotDone, OnShotDone);
        IVGameEvent.RemoveListener(IVGameEventEnum.Mulligan, OnMulligan);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceMode, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceFixed, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceMin, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_DistanceMax, OnDistanceSettingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_Putting, OnPuttingChanged);
        IVGameSettingManager.RemoveListener(IVGameSettingEnum.NP_GreenLevel, OnDistanceSettingChanged);
    }

    private void OnSetPlayer()
    {
        // The collider is enabled only for the distance query and disabled again afterwards.
        var greenCollider = Greens[GreenNum].GetComponent<MeshCollider>();
        greenCollider.enabled = true;
        // A cubemap is used only when the ball is off the green and more than 7.5 away from it.
        IVGameData.CurrentPlayer.nextShotUseCubemap = !IVUtil.CheckOnGreen(IVGameData.CurrentPlayer.BallFieldInfo.MaskType)
                                                    && IVHoleAsset3DController.GetDistanceGreenTo(greenCollider, IVGameData.BallStartPosition) > GREEN_DISTANCE;
        greenCollider.enabled = false;
    }

    protected void OnShot() => IVGameData.CurrentPlayer.shotCount++;

    private void OnShotDone()
    {
        // Stored so that SetBallAndHolePosition rejects new cups within 7 of this one.
        _previousHolecupPosition = IVGameData.HolecupPosition;
    }

    private void OnStopBall()
    {
        IVGameData.CurrentPlayer.stopBallPos = IVGameData.ShotResult.StopPosition;
    }

    private void OnHoleIn()
    {
        // shotCount is raised on every Shot, so a value of 1 or less means the ball went in on the
        // first shot.
        if (IVGameData.CurrentPlayer.shotCount <= 1)
            IVSoundManager.PlayPerfect();
        IVGameData.CurrentPlayer.holeEnd = true;
    }

    private void OnConcede()
    {
        if (IVGameData.CurrentPlayer.shotCount <= 1)
            IVSoundManager.PlayGood();
        IVGameData.CurrentPlayer.holeEnd = true;
    }

    /// <summary>
    /// Stepping back one makes the next increased-mode FindTargetDistance repeat the same distance.
    /// </summary>
    private void OnMulligan() => DistanceStep--;

    private void OnDistanceSettingChanged(object setting)
    {
        _distanceStep = 0;
    }

    private void OnPuttingChanged(object setting)
    {
        // Steps back once, and once more through OnMulligan when the player is putting.
        DistanceStep--;
        if (IVGameData.CurrentPlayer.isPutt)
            OnMulligan();
    }

    public bool CheckSetPutt()
    {
        if (IVUtil.CheckOnGreen(IVGameData.CurrentPlayer.BallFieldInfo.MaskType) && !IVGameData.CurrentPlayer.holeEnd && PuttMode)
        {
            var greenCollider = Greens[GreenNum].GetComponent<MeshCollider>();
            greenCollider.enabled = true;
            var distance = IVHoleAsset3DController.GetDistanceGreenTo(greenCollider, IVGameData.CurrentPlayer.stopBallPos);
            greenCollider.enabled = false;

            // A putt is set only when the ball is on a green mask, the hole is not finished, putt
            // mode is on, and the stop position is under 5 from the green.
            return distance < 5;
        }
        return false;
    }

    public void FindTargetDistance()
    {
        if (IVGameSettingManager.NP_DistanceMode == DistanceModeOption.Fixed)
        {
            // Fixed mode uses 10 + 10 × index. Example: index 2 gives 30.
            TargetDistance = 10 + 10 * IVGameSettingManager.NP_DistanceFixed;
        }
        else if (IVGameSettingManager.NP_DistanceMode == DistanceModeOption.Increased)
        {
            // Increased mode uses 10 + 5 × (min×2 + step), and the step advances after use.
            // Example: min 1 and max 3 give 20, 25, 30, 35, 40 and then wrap back to 20.
            TargetDistance = 10 + 5 * (IVGameSettingManager.NP_DistanceMin * 2 + DistanceStep++);
        }
        else if(IVGameSettingManager.NP_DistanceMode == DistanceModeOption.Random)
        {
            var min = IVGameSettingManager.NP_DistanceMin * 2;
            var max = IVGameSettingManager.NP_DistanceMax * 2;
            // Random.Range with integers excludes the upper bound, so max+1 lets max be chosen.
            // Example: min 1 and max 3 give values 2 to 6, which is 20 to 40.
            var value = Random.Range(min, max + 1);
            if (max - min >= 1)
            {
                // Rerolls only when at least two values are possible; with a single value the loop
                // would never end.
                while (value == _previousRandomValue)
                {
                    value = Random.Range(min, max + 1);
                }
            }
            _previousRandomValue = value;
            TargetDistance = 10 + 5 * value;
        }
        
        // In the yard units, the computed number is treated as yards and converted to meters.
        // Otherwise it is kept as computed.
        if(IVGameSettingManager.DistanceUnit == DistanceUnitOption.YardYard || IVGameSettingManager.DistanceUnit == DistanceUnitOption.YardFeet)
            TargetDistance = IVUtil.YardToMeter(TargetDistance);
    }

    public Vector3 SetBallAndHolePosition()
    {
        var greenCollider = Greens[GreenNum].GetComponent<MeshCollider>();
        greenCollider.enabled = true;
        var greenCenterPos = greenCollider.bounds.center;
        greenCollider.enabled = false;

        var resultPos = FindValidBallAndHole(greenCenterPos, greenCollider);

        // Keeps drawing until the new cup is at least 7 (horizontal distance) from the last one.
        // Before any shot is done, the last position is the zero vector.
        while (IVUtil.DistanceXZ(IVGameData.HolecupPosition, _previousHolecupPosition) < 7f)
        {
            resultPos = FindValidBallAndHole(greenCenterPos, greenCollider);
        }
        return resultPos;
    }    

    private Vector3 FindValidBallAndHole(Vector3 greenCenterPos, MeshCollider greenCollider)
    {
        var holePos = Vector3.zero;
        // Green_hole_pos writes the cup position into holePos through ref.
        IVHolecupRandomPlacer.Green_hole_pos(greenCenterPos, 17, 17, IVUtil.GetStimpValue(), ref holePos);
        IVGameData.HolecupPosition = holePos;

        // First try: the ball goes on the line from the hole back toward the start tee.
        var dir = (StartPosition - holePos).normalized;
        var ballPos = holePos + dir * TargetDistance;
        // The callback sets the ball height to the ground height plus the ball radius.
        var ballType = IVFieldChecker.GetFieldMask(ballPos, (height) => ballPos.y = height + IVGlobalConstants.IV_BALL_RADIUS);
        if (!CheckValidBallPos(ballType, greenCollider, ballPos))
        {
            // Second try: the ball goes on the line from the green center outward through the
            // hole.
            dir = (holePos - greenCenterPos).normalized;
            ballPos = holePos + dir * TargetDistance;
            ballType = IVFieldChecker.GetFieldMask(ballPos, (height) => ballPos.y = height + IVGlobalConstants.IV_BALL_RADIUS);
            if (!CheckValidBallPos(ballType, greenCollider, ballPos))
            {
                // If both tries fail, the method starts over with a newly drawn cup.
                return FindValidBallAndHole(greenCenterPos, greenCollider);
            }
        }
        else if (TargetDistance <= 100 && Random.Range(0, 2) == 0)
        {
            // At 100 or less, half the time it also tries the far side of the hole, seen from the
            // tee, and keeps the first spot if that side is not valid.
            Vector3 firstBallPos = ballPos;
            dir = (holePos - StartPosition).normalized;
            ballPos = holePos + dir * TargetDistance;
            ballType = IVFieldChecker.GetFieldMask(ballPos,(height) => ballPos.y = height + IVGlobalConstants.IV_BALL_RADIUS);
            if(CheckValidBallPos(ballType, greenCollider, ballPos))
            {
                return ballPos;
            }
            else
            {
                return firstBallPos;
            }
        }

        return ballPos;
    }


    /// <summary>
    /// A ball spot is valid only on fairway or rough and more than 1.5 from the green; every other
    /// mask is rejected.
    /// </summary>
    bool CheckValidBallPos(IVFieldChecker.MaskType maskType, MeshCollider greenCollider, Vector3 pos)
    {
        switch (maskType)
        {
            case IVFieldChecker.MaskType.MT_FAIRWAY:
            case IVFieldChecker.MaskType.MT_ROUGH:
                greenCollider.enabled = true;
                var distance = IVHoleAsset3DController.GetDistanceGreenTo(greenCollider, pos);
                greenCollider.enabled = false;
                return distance > 1.5f;
        }

        return false;
    }
}
