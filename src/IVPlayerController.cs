using System.Collections.Generic;
using UnityEngine;
using Anaglyph.iVolf;

/// <summary>
/// The round's players: who plays, where each starts a hole, whose turn it is, and each player's
/// strokes and scores as the shots come in.
/// </summary>
public class IVPlayerController : MonoBehaviour
{
    /// <summary>The four player slots; the first GM_NumOfPlayer play.</summary>
    public List<IVPlayerInfoSO> playerInfo = new List<IVPlayerInfoSO>();

    [SerializeField] private Camera _shotCam;
    [SerializeField] private IVHoleAssetController _holeAssetController;

    /// <summary>The player of the last shot and their data from before it, for a mulligan.</summary>
    private IVPlayerInfoSO _lastShooter;
    private string _beforeShotJson;
    private IVBallFieldInfo _beforeShotFieldInfo;

    #region MonoBehaviour
    private void Awake()
    {
        // A resumed round brings its players from the save, so only a new round starts clean.
        bool newRound = !IVGameSaveManager.IsLoad;
        for (int i = 0; i < playerInfo.Count; i++)
        {
            var player = playerInfo[i];
            player.Init(_shotCam);
            if (newRound)
            {
                player.ResetRound();
                player.isPlaying = i < (int)IVGameSettingManager.GM_NumOfPlayer;
            }
            player.ball.SetActive(false);
        }

        IVGameEvent.AddListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.AddListener(IVGameEventEnum.BallStop, OnBallStop);
        IVGameEvent.AddListener(IVGameEventEnum.HoleIn, OnHoleIn);
        IVGameEvent.AddListener(IVGameEventEnum.Concede, OnConcede);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.RemoveListener(IVGameEventEnum.BallStop, OnBallStop);
        IVGameEvent.RemoveListener(IVGameEventEnum.HoleIn, OnHoleIn);
        IVGameEvent.RemoveListener(IVGameEventEnum.Concede, OnConcede);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Puts each playing player on the tee of its tee option for the new hole, with the new cup
    /// (IVGameData.HolecupPosition), clean hole counters and the view of the first shot.
    /// </summary>
    public void OnSetHole()
    {
        _lastShooter = null;
        foreach (var player in playerInfo)
        {
            if (!player.isPlaying)
            {
                player.ball.SetActive(false);
                continue;
            }

            player.ResetHole();
            player.stopBallPos = IVUtil.GetFieldBallPosition(_holeAssetController.GetTeePosition(player.tee));
            player.newHolePos = IVGameData.HolecupPosition;
            player.targetPos = player.newHolePos;
            player.remainDistance = IVUtil.DistanceXZ(player.stopBallPos, player.newHolePos);
            player.ball.SetActive(true);
            player.ball.transform.position = player.stopBallPos;
            SetFirstShotView(player);
        }
    }

    /// <summary>
    /// The unfinished player farthest from the cup (the first of equals); when all have finished,
    /// the first playing player, whose finished hole moves the round on.
    /// </summary>
    public IVPlayerInfoSO GetNextPlayer()
    {
        IVPlayerInfoSO next = null;
        IVPlayerInfoSO firstPlaying = null;
        float farthest = -1;
        foreach (var player in playerInfo)
        {
            if (!player.isPlaying)
                continue;
            if (firstPlaying == null)
                firstPlaying = player;
            if (player.holeEnd)
                continue;

            float distance = IVUtil.DistanceXZ(player.stopBallPos, player.newHolePos);
            if (distance > farthest)
            {
                farthest = distance;
                next = player;
            }
        }
        return next ?? firstPlaying ?? playerInfo[0];
    }

    /// <summary>
    /// Takes back the last shot: its player's data as before it, then Mulligan.
    /// </summary>
    public void UseMulligan()
    {
        if (_lastShooter == null || _lastShooter.ivShot.IsShooting)
        {
            Debug.Log("UseMulligan: no shot to take back.");
            return;
        }

        _lastShooter.FromJson(_beforeShotJson);
        _lastShooter.BallFieldInfo = _beforeShotFieldInfo;
        _lastShooter = null;
        IVGameData.NeedReplay = false;

        IVGameEvent.RaiseEvent(IVGameEventEnum.Mulligan);
    }
    #endregion

    #region Private Methods
    private bool IsPlayingHere(IVPlayerInfoSO player)
    {
        return player != null && playerInfo.Contains(player);
    }

    private void SetFirstShotView(IVPlayerInfoSO player)
    {
        player.nextImageCenterPos = player.stopBallPos;
        player.nextShotURL = null;

        if (_holeAssetController is IVHoleAsset3DController holeAsset3D)
        {
            // 3D: the free camera off the green, the 360 camera on or near it.
            player.nextShotUseCubemap = holeAsset3D.GetDistanceGreenTo(player.stopBallPos) > IVHoleAsset3DController.GREEN_DISTANCE;
            return;
        }

        // 2D: the photo spot at the tee.
        var spotFinder = IVSingleton<IVSpotFinder>.Instance;
        var imageCenterPos = player.stopBallPos;
        player.nextShotUseCubemap = spotFinder.GetImageType(player.stopBallPos, player.newHolePos);
        player.nextShotURL = spotFinder.FindSpot(player.stopBallPos, player.nextShotUseCubemap, IVGolfCourseManager.Instance.CourseNum, ref imageCenterPos, false);
        if (player.nextShotURL != null)
            player.nextImageCenterPos = imageCenterPos;
    }

    private void OnShot()
    {
        var player = IVGameData.CurrentPlayer;
        if (!IsPlayingHere(player))
            return;

        _lastShooter = player;
        _beforeShotJson = player.ToJson();
        _beforeShotFieldInfo = player.BallFieldInfo;
        player.shotCount++;
    }

    /// <summary>
    /// Where the ball lies now; out of bounds or in a hazard costs a stroke and the ball goes back
    /// to where it was played (a hazard: to the nearest hazard escape, if the hole has one). At
    /// twice the par the hole ends.
    /// </summary>
    private void OnBallStop()
    {
        var player = IVGameData.CurrentPlayer;
        if (!IsPlayingHere(player) || player.holeEnd)
            return;

        var stop = IVGameData.ShotResult.StopPosition;
        var fieldInfo = new IVBallFieldInfo(IVFieldChecker.GetFieldMask(stop));
        player.BallFieldInfo = fieldInfo;
        player.isTeeShot = false;

        if (fieldInfo.IsOB || fieldInfo.IsHazard)
        {
            player.shotCount++;
            var escape = fieldInfo.IsHazard ? NearestHazardEscape(stop) : null;
            stop = escape != null ? IVUtil.GetFieldBallPosition(escape.transform.position) : player.stopBallPos;
        }

        player.stopBallPos = stop;
        player.remainDistance = IVUtil.DistanceXZ(stop, player.newHolePos);
        player.isPutt = IVUtil.CheckOnGreen(IVFieldChecker.GetFieldMask(stop));

        int maxStrokes = IVGolfCourseManager.Instance.CurrentHolePar * 2;
        if (player.shotCount >= maxStrokes)
            EndHole(player, maxStrokes);
    }

    private GameObject NearestHazardEscape(Vector3 position)
    {
        GameObject nearest = null;
        var escapes = _holeAssetController.HazardEscape;
        if (escapes == null)
            return null;
        foreach (var escape in escapes)
        {
            if (escape == null)
                continue;
            if (nearest == null || Vector3.Distance(escape.transform.position, position) < Vector3.Distance(nearest.transform.position, position))
                nearest = escape;
        }
        return nearest;
    }

    private void OnHoleIn()
    {
        var player = IVGameData.CurrentPlayer;
        if (!IsPlayingHere(player) || player.holeEnd)
            return;

        IVGameData.NeedReplay = true;
        EndHole(player, player.shotCount);
    }

    /// <summary>
    /// A conceded putt counts one more stroke.
    /// </summary>
    private void OnConcede()
    {
        var player = IVGameData.CurrentPlayer;
        if (!IsPlayingHere(player) || player.holeEnd)
            return;

        EndHole(player, player.shotCount + 1);
    }

    /// <summary>
    /// Ends the player's hole with that many strokes (at most twice the par): score against par,
    /// the hole's strokes, totals and nine-hole subtotals, then HoleOut.
    /// </summary>
    private void EndHole(IVPlayerInfoSO player, int strokes)
    {
        var course = IVGolfCourseManager.Instance;
        int par = course.CurrentHolePar;
        strokes = Mathf.Min(strokes, par * 2);

        player.holeEnd = true;
        player.shotCount = strokes;
        player.score = strokes - par;

        int hole = course.HoleNum;
        if (hole >= 0 && hole < player.scoreArray.Length)
            player.scoreArray[hole] = strokes;

        int[] pars = course.GetParInfoArray();
        player.totalShotCount = 0;
        player.totalScore = 0;
        player.subTotal9 = 0;
        player.subTotal18 = 0;
        for (int i = 0; i < player.scoreArray.Length; i++)
        {
            int holeStrokes = player.scoreArray[i];
            if (holeStrokes <= 0)
                continue;
            player.totalShotCount += holeStrokes;
            player.totalScore += holeStrokes - (pars != null && i < pars.Length ? pars[i] : par);
            if (i < 9)
                player.subTotal9 += holeStrokes;
            else
                player.subTotal18 += holeStrokes;
        }

        IVGameEvent.RaiseEvent(IVGameEventEnum.HoleOut);
    }
    #endregion
}
