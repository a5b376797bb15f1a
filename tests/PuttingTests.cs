// Tests of putting practice, through the host's scene builders.
using UnityEngine;
using Xunit;

public class PuttingTests
{
    /// <summary>
    /// Starts the host, moves to putting practice and returns that scene's manager once it has
    /// loaded.
    /// </summary>
    static IVPuttingSceneManager Enter()
    {
        TestHost.Start("Intro", 30);
        IVSceneController.ChangeSceneTo(IVSceneEnum.PUTTINGPRACTICE_SCENE);
        EngineHost.RunFor(20);
        return Object.FindObjectOfType<IVPuttingSceneManager>();
    }

    /// <summary>
    /// Horizontal distance only: the y difference between ball and cup is ignored.
    /// </summary>
    static float Distance() => IVUtil.DistanceXZ(IVGameData.BallStartPosition, IVGameData.HolecupPosition);

    [Fact]
    public void FixedFeetPlacesCupAndPuttShowsThresholdImage()
    {
        var mgr = Enter();
        IVGameSettingManager.DistanceUnit = DistanceUnitOption.YardFeet;
        IVGameSettingManager.PT_DistanceMode = DistanceModeOption.Fixed;
        IVGameSettingManager.PT_DistanceFixed = 3;
        // One second lets the changed settings place a new cup.
        EngineHost.RunFor(1);
        var cup = IVGameData.HolecupPosition - IVGameData.BallStartPosition;
        Assert.Equal(6.096f, Distance(), 3);
        // Equal x and z offsets put the cup on the diagonal from the ball.
        Assert.Equal(cup.x, cup.z, 4);
        // NaN makes the next assertion fail if the callback never sets the ground height.
        float ground = float.NaN;
        IVFieldChecker.GetFieldMask(IVGameData.HolecupPosition, h => ground = h);
        // The cup sits on the ground the field checker reports at its position.
        Assert.Equal(ground, IVGameData.HolecupPosition.y, 4);
        SQGConnector.Instance.Swing(3, 0, 0, 0, 0);
        EngineHost.RunFrames(2);
        // 6.096 - 2 passes the threshold 3: the second bound image.
        Assert.Equal(mgr.ImagePathToVector3(mgr.BoundImageList[1]), GameObject.Find("BoundCube").transform.position);
        // Counts the putts started so far, so the count after the wait can show exactly one new
        // putt.
        int putts = TestHost.Log.FindAll(l => l.EndsWith("IVPTInitializeSceneState")).Count;
        EngineHost.RunFor(15);
        Assert.Equal(putts + 1, TestHost.Log.FindAll(l => l.EndsWith("IVPTInitializeSceneState")).Count);
        Assert.Equal(6.096f, Distance(), 3);
    }

    [Fact]
    public void IncreasedWrapsAndRandomNeverRepeats()
    {
        var mgr = Enter();
        IVGameSettingManager.DistanceUnit = DistanceUnitOption.YardYard;
        IVGameSettingManager.PT_DistanceMin = 1;
        IVGameSettingManager.PT_DistanceMax = 2;
        IVGameSettingManager.PT_DistanceMode = DistanceModeOption.Increased;
        // With these settings the test expects putts at 3 and 4 yards, stepping back to 3 after
        // the maximum.
        EngineHost.RunFor(1);
        float yd3 = IVUtil.YardToMeter(3), yd4 = IVUtil.YardToMeter(4);
        Assert.Equal(yd3, Distance(), 3);
        mgr.SetupTargetDistance();
        Assert.Equal(yd4, Distance(), 3);
        mgr.SetupTargetDistance();
        Assert.Equal(yd3, Distance(), 3);
        // A setting change restarts the steps with a new putt at min.
        IVGameSettingManager.PT_DistanceMax = 3;
        EngineHost.RunFor(1);
        Assert.Equal(yd3, Distance(), 3);
        IVGameSettingManager.PT_DistanceMax = 2;
        IVGameSettingManager.PT_DistanceMode = DistanceModeOption.Random;
        EngineHost.RunFor(1);
        float last = 0;
        // The increment clause calls SetupTargetDistance after each check, so every distance is
        // compared with the one before it, and the first with 0.
        for (int i = 0; i < 10; i++, mgr.SetupTargetDistance())
        {
            Assert.NotEqual(last, Distance());
            last = Distance();
        }
        // With min and max both 2 only one distance is left; the test expects 4 yards.
        IVGameSettingManager.PT_DistanceMin = 2;
        mgr.SetupTargetDistance();
        Assert.Equal(yd4, Distance(), 3);
    }
}
