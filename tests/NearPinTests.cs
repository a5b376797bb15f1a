// Tests of the near-pin 3D drill, through the host's scene builders.
using UnityEngine;
using Xunit;
using M = IVFieldChecker.MaskType;
using S = IVGameSettingManager;

public class NearPinTests
{
    static IVNearPin3DSceneManager Enter()
    {
        TestHost.Start("Intro", 30);
        // A fixed seed before the scene loads makes the random distances repeat from run to run.
        Random.InitState(5);
        IVSceneController.ChangeSceneTo(IVSceneEnum.NEARPIN3D_SCENE);
        EngineHost.RunFor(20);
        return Object.FindObjectOfType<IVNearPin3DSceneManager>();
    }

    /// <summary>
    /// Slow swings under speed 10 get 3 seconds to settle and all others 12.
    /// </summary>
    static void Swing(float speed) { SQGConnector.Instance.Swing(speed, 25, 0, 4000, 0); EngineHost.RunFor(speed < 10 ? 3 : 12); }

    // 1.5 m putt
    static void Putt(float speed)
    {
        var cup = IVGameData.HolecupPosition;
        // The ball goes 1.5 m from the cup on the line toward the start and 0.02 up; the log is
        // cleared so sound checks see only this putt.
        IVGameData.CurrentPlayer.ball.transform.position = cup + (IVGameData.BallStartPosition - cup).normalized * 1.5f + Vector3.up * 0.02f;
        TestHost.Log.Clear();
        SQGConnector.Instance.Swing(speed, 0, 0, 0, 0);
        EngineHost.RunFor(10);
    }

    [Fact]
    public void EachShotPlacesCupAndBallByMode()
    {
        var mgr = Enter();
        Assert.Equal(new[] { "green1", "green2", "green3" }, System.Array.ConvertAll(mgr.Greens, g => g.name));
        // With min 1 and max 3 the Increased mode steps 20 to 40 yards; at 0.9144 m a yard, 25
        // yards is 22.86 m.
        S.NP_DistanceMin = 1; S.NP_DistanceMax = 3;
        S.NP_DistanceMode = DistanceModeOption.Increased;
        EngineHost.RunFor(1);
        Assert.Equal(0, IVGameData.WindSpeed);
        // Yards 20, 25 .. 40 (period 5), then 20 again.
        foreach (var yards in new[] { 20, 25, 30, 35, 40, 20 })
        {
            Assert.Equal(yards * 0.9144f, mgr.TargetDistance, 3);
            var (cup, ball) = (IVGameData.HolecupPosition, IVGameData.BallStartPosition);
            Assert.Equal(mgr.TargetDistance, IVUtil.DistanceXZ(ball, cup), 2);
            Assert.Contains(IVFieldChecker.GetFieldMask(ball), new[] { M.MT_FAIRWAY, M.MT_ROUGH });
            Swing(5);
            // Each swing must move the cup at least 7 away from where it was.
            Assert.True(IVUtil.DistanceXZ(cup, IVGameData.HolecupPosition) >= 7);
        }
        S.NP_GreenLevel = DifficultyLevelOption.Hard;
        EngineHost.RunFor(1);
        // The hard green level must put the cup within 12 of (35, 0, -5).
        Assert.True(IVUtil.DistanceXZ(IVGameData.HolecupPosition, new Vector3(35, 0, -5)) < 12);
        S.NP_DistanceMode = DistanceModeOption.Random;
        EngineHost.RunFor(1);
        float last = 0;
        // The increment Swing(5) runs after each pass, so six distances are read with one swing
        // between each pair.
        for (int i = 0; i < 6; i++, Swing(5))
        {
            // Arguments are evaluated left to right: the old distance is compared, then replaced,
            // so each distance must differ from the one before (the first from 0).
            Assert.NotEqual(last, last = mgr.TargetDistance);
            // 19.9 and 40.1 leave room for float error around 20 and 40 yards.
            Assert.InRange(mgr.TargetDistance / 0.9144f, 19.9f, 40.1f);
        }
    }

    [Fact]
    public void PuttFollowsNearShotAndMulliganReplays()
    {
        var mgr = Enter();
        S.NP_Putting = OnOffOption.On;
        EngineHost.RunFor(1);
        var (cup, ball, club) = (IVGameData.HolecupPosition, IVGameData.BallStartPosition, IVGameData.CurrentPlayer.currentClub);
        // Switched to meters only after the first placement; the next check expects TargetDistance
        // in meters whatever the unit.
        S.DistanceUnit = DistanceUnitOption.Meter;
        Swing(18);
        var p = IVGameData.CurrentPlayer;
        Assert.Equal((true, 1, cup), (p.isPutt, p.shotCount, IVGameData.HolecupPosition));
        Assert.Equal(IVUtil.DistanceXZ(IVGameData.BallStartPosition, cup), mgr.TargetDistance, 3); // meters in every unit
        Assert.Equal("Putter", p.currentClub.type);
        Assert.Equal(IVGameData.ShotResult.StopPosition, IVGameData.BallStartPosition);
        // Undo needs test mode first; it must restore the pre-putt start, cup, 40-yard distance
        // and the same club object.
        IVDebugManager.Instance.SetTestMode();
        Object.FindObjectOfType<IVDebugger>().Undo();
        EngineHost.RunFor(1);
        Assert.False(p.isPutt);
        Assert.Equal((ball, cup, 40 * 0.9144f), (IVGameData.BallStartPosition, IVGameData.HolecupPosition, mgr.TargetDistance));
        Assert.Same(club, p.currentClub);
    }

    [Fact]
    public void FirstShotSoundClubChoiceAndRelease()
    {
        Enter();
        // The near-pin asset holds one reference while the scene is open and none after returning
        // to the main scene.
        Assert.Equal(1, EngineHost.AddressableRefCount("nearpin3d"));
        S.NP_Putting = OnOffOption.On;
        EngineHost.RunFor(1);
        Swing(18);
        Putt(1.3f); // holed on the second shot
        Assert.Contains("Sound: HoleIn", TestHost.Log);
        Assert.DoesNotContain("Sound: Perfect", TestHost.Log);
        Putt(1f); // conceded on the first shot
        Assert.Contains("Sound: Good", TestHost.Log);
        var club = IVClubInfoManager.Instance.ClubInfos[0];
        // A club set by hand survives a swing, but changing the fixed distance makes the scene
        // pick the club anew.
        IVGameData.CurrentPlayer.SetClub(club);
        Swing(5);
        Assert.Same(club, IVGameData.CurrentPlayer.currentClub);
        S.NP_DistanceFixed = 5;
        EngineHost.RunFor(1);
        Assert.NotSame(club, IVGameData.CurrentPlayer.currentClub);
        IVSceneController.ChangeSceneTo(IVSceneEnum.MAIN_SCENE);
        EngineHost.RunFor(10);
        Assert.Equal(0, EngineHost.AddressableRefCount("nearpin3d"));
    }
}
