/*
 * Prepares each shot of the 2D game and handles its outcome. HandleCoroutine loads the current
 * player's next shot image as a cubemap or a 360 image, puts the ball at its stop position and
 * raises SceneLoaded then InitializedScene. While enabled it listens for three events. ShotDone
 * goes to the replay state when IVGameData.NeedReplay is set; otherwise it prepares the player's
 * next shot with SetupNextShot and moves to the next-player state. Mulligan moves straight on, and
 * TargetRotated turns the shot camera or the 360 view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Anaglyph.iVolf;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 414
#pragma warning disable 649

public class IVGame2DInitializSceneState : IVSceneState
{
    [SerializeField] protected IVSceneState _nextPlayerState;
    [SerializeField] protected IVSceneState _replayState;
    [Space]
    [SerializeField] protected IVCubemapController _cubemapController;
    [SerializeField] protected IV360Controller _360Controller;
    [SerializeField] protected Camera _shotCam;

    /// <summary>
    /// Last seen RotateDirection, so OnTargetRotated turns by the change, not the total; reset to 0
    /// whenever a shot is set up.
    /// </summary>
    protected int _prevRotateDirection;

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
        // Kept for the replay state, which starts the ball here before playing the recorded path.
        IVGameData.BallStartPosition = IVGameData.CurrentPlayer.stopBallPos;
        IVGameData.TargetPosition = IVGameData.CurrentPlayer.targetPos;

        IVGameData.CurrentPlayer.ball.SetActive(true);
        // Yaw in whole degrees from ball to target; a target straight along +x gives 90, one along
        // +z gives 0.
        IVGameData.TargetDirection = Mathf.RoundToInt(Quaternion.LookRotation(IVGameData.TargetPosition - IVGameData.BallStartPosition, Vector3.up).eulerAngles.y);
        IVGameData.RotateDirection = 0;
        _prevRotateDirection = 0;

        if(IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            yield return StartCoroutine(_cubemapController.SetupShotCubemap(IVGameData.CurrentPlayer.nextShotURL, IVGameData.CurrentPlayer.nextImageCenterPos, false));

            _shotCam.transform.position = IVGameData.CurrentPlayer.nextImageCenterPos;
            _shotCam.transform.LookAt(IVGameData.CurrentPlayer.targetPos);
            // Pitch and roll are cleared so the camera keeps only its yaw.
            _shotCam.transform.localEulerAngles = new Vector3(0, _shotCam.transform.localEulerAngles.y, 0);

            _360Controller.Hide();
        }
        else
        {
            yield return StartCoroutine(_360Controller.SetupImage(IVGameData.CurrentPlayer.nextShotURL, IVGameData.CurrentPlayer.nextImageCenterPos, IVGameData.TargetDirection));
            
            _cubemapController.Hide();
        }
        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.CurrentPlayer.stopBallPos;

        IVGameEvent.RaiseEvent(IVGameEventEnum.SceneLoaded);
        IVGameEvent.RaiseEvent(IVGameEventEnum.InitializedScene);
    }

    protected void OnShotDone()
    {
        StartCoroutine(ShotDone());
    }
    
    protected IEnumerator ShotDone()
    {
        // Checked first and left without further changes; the replay state moves on to the
        // next-player state itself when done.
        if (IVGameData.NeedReplay)
        {
            _stateMachine.TransitionTo(_replayState);
            yield break;
        }

        if (IVGameData.CurrentPlayer.holeEnd)
        {
            IVGameData.CurrentPlayer.ball.SetActive(false);
        }
        else
        {
            SetupNextShot();
        }

        yield return IVYieldInstructionCache.WaitForSeconds(1f);

        _stateMachine.TransitionTo(_nextPlayerState);
    }

    protected virtual void OnMulligan()
    {
        _stateMachine.TransitionTo(_nextPlayerState);
    }

    protected virtual void OnTargetRotated()
    {
        // Any jump larger than one step counts as one step the other way: going from 0 to 3 gives
        // -1, and from 3 to 0 gives 1.
        int rotateDir = IVGameData.RotateDirection - _prevRotateDirection;
        if (rotateDir > 1) rotateDir = -1;
        else if(rotateDir < -1) rotateDir = 1;
        _prevRotateDirection = IVGameData.RotateDirection;

        if (IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            // The cubemap camera turns by rotateDir degrees from its current yaw, while the 360
            // path rotates to the absolute angle TargetDirection plus RotateDirection.
            _shotCam.transform.eulerAngles = new Vector3(_shotCam.transform.eulerAngles.x, _shotCam.transform.eulerAngles.y + rotateDir, _shotCam.transform.eulerAngles.z);
        }
        else
        {
            StartCoroutine(Rotate360DirectionCoroutine());
        }
    }

    private IEnumerator Rotate360DirectionCoroutine()
    {
        IVGameData.IsRotatable = false;
        yield return _360Controller.Rotate(IVGameData.TargetDirection + IVGameData.RotateDirection);
        IVGameData.IsRotatable = true;
    }

    protected void SetupNextShot()
    {
        int idx = 0;
        // Tried in order: the stop position itself, then its eight neighbouring unit steps in x
        // and z.
        int[] dx = { 0, 1, 1, 0, -1, -1, -1, 0, 1 };
        int[] dz = { 0, 0, 1, 1, 1, 0, -1, -1, -1 };
        Vector3 spotOffset = Vector3.zero;
        Vector3 imageCenterPos = Vector3.zero;
        bool nextShotUseCubemap = false;
        Vector3 nowPosition = IVGameData.CurrentPlayer.stopBallPos;
        while(true)
        {
            spotOffset = new Vector3(dx[idx], 0, dz[idx]);
            nextShotUseCubemap = IVSingleton<IVSpotFinder>.Instance.GetImageType(IVGameData.CurrentPlayer.stopBallPos + spotOffset, IVGameData.CurrentPlayer.newHolePos);
            IVGameData.CurrentPlayer.nextShotURL = IVSingleton<IVSpotFinder>.Instance.FindSpot(IVGameData.CurrentPlayer.stopBallPos + spotOffset, nextShotUseCubemap, IVGolfCourseManager.Instance.CourseNum, ref imageCenterPos, false);
            
            if (IVGameData.CurrentPlayer.nextShotURL != null)
                break;

            // After all nine offsets the loop ends whether or not a URL was found.
            if (++idx >= dx.Length)
                break;
        }

        IVGameData.CurrentPlayer.nextShotUseCubemap = nextShotUseCubemap;
        IVGameData.CurrentPlayer.nextImageCenterPos = imageCenterPos;

        Vector3 ballPos = imageCenterPos;
        IVFieldChecker.GetFieldMask(ballPos, (float height) =>
        {
            // The callback is applied to ballPos only if GetFieldMask calls it before returning;
            // otherwise ballPos keeps the image centre's height.
            ballPos.y = height + IVGlobalConstants.IV_BALL_RADIUS;
        });

        IVGameData.CurrentPlayer.stopBallPos = ballPos;

        if (IVGameData.CurrentPlayer.isPutt)
        {
            // On a putt the hole shifts by the ball's horizontal move: a ball moved from (0,y,0)
            // to (1,y,2) shifts newHolePos by (1,0,2).
            var moveDistance = new Vector3(IVGameData.CurrentPlayer.stopBallPos.x - nowPosition.x, 0, IVGameData.CurrentPlayer.stopBallPos.z - nowPosition.z);
            IVGameData.CurrentPlayer.newHolePos = IVGameData.CurrentPlayer.newHolePos + moveDistance;
        }
    }
}
