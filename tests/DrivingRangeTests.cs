// Tests of the driving ranges (panoramas and 3D), through the host's scene builders.
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class DrivingRangeTests
{
    /// <summary>
    /// Counters shared by the static listeners; Enter zeroes them and Leave, run in each test's
    /// finally block, unhooks them, so a failing assert leaves no listener behind.
    /// </summary>
    static int loaded, inited;
    static readonly UnityAction OnLoaded = () => loaded++, OnInited = () => inited++;

    static void Enter(IVSceneEnum scene)
    {
        TestHost.Start("Intro", 30);
        IVGameEvent.AddListener(IVGameEventEnum.SceneLoaded, OnLoaded);
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInited);
        // Zeroed after hooking the listeners and before the scene change, so only the events of
        // this entry are counted; each test expects one SceneLoaded and two InitializedScene.
        loaded = inited = 0;
        IVSceneController.ChangeSceneTo(scene);
        EngineHost.RunFor(20);
    }

    static void Leave()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.SceneLoaded, OnLoaded);
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInited);
    }

    [Fact]
    public void PanoramaSwingShowsNearestBoundImage()
    {
        Enter(IVSceneEnum.DRIVINGRANGES_SCENE);
        try
        {
            var start = IVGameData.BallStartPosition;
            Assert.Equal(IVUtil.GetFieldBallPosition(new Vector3(431.99f, 9.42f, 347f)), start);
            SQGConnector.Instance.Swing(65, 13, 3, 2000, 0);
            EngineHost.RunFrames(2);
            var mgr = Object.FindObjectOfType<IVDrivingRangeSceneManager>();
            var image = mgr.GetClosestImage(BoundSpot(), mgr.BoundImageList);
            // The bound marker cube must stand on the image nearest the bound spot that the test
            // computes for itself.
            Assert.Equal(mgr.ImagePathToVector3(image), GameObject.Find("BoundCube").transform.position);
            EngineHost.RunFor(15);
            Assert.Equal(start, IVGameData.CurrentPlayer.ball.transform.position);
            Assert.Equal((1, 2), (loaded, inited));
        }
        finally { Leave(); }
    }

    // Bound spot: 7.5 from the carry toward the start-to-target line.
    static Vector3 BoundSpot()
    {
        // Projects the carry onto the start-to-target line and steps 7.5 toward it: start (0,0,0),
        // target (0,0,100), carry (5,0,50) give onLine (0,0,50) and the spot (-2.5,0,50); a carry
        // on the line gives a zero direction and so the carry itself.
        var (start, carry) = (IVGameData.BallStartPosition, IVGameData.SimulationResult.CarryPosition);
        var line = IVGameData.TargetPosition - start;
        var onLine = start + line * (Vector3.Dot(carry - start, line) / line.sqrMagnitude);
        return carry + (onLine - carry).normalized * 7.5f;
    }

    [Fact]
    public void BadImageLineIsLoggedAndSkipped()
    {
        Enter(IVSceneEnum.DRIVINGRANGES_SCENE);
        try
        {
            var mgr = Object.FindObjectOfType<IVDrivingRangeSceneManager>();
            // Inserted at index 1, so the list still begins with a good line; it is removed again
            // before the test's own search, so the expected image comes only from good lines.
            mgr.BoundImageList.Insert(1, "bad_line");
            SQGConnector.Instance.Swing(65, 13, 0, 2000, 0);
            EngineHost.RunFrames(2);
            // The log text is matched as the program spells it.
            Assert.Contains(TestHost.Log, l => l.Contains("dose not fit"));
            mgr.BoundImageList.RemoveAt(1);
            var image = mgr.GetClosestImage(BoundSpot(), mgr.BoundImageList);
            Assert.NotEqual(mgr.BoundImageList[0], image); // found past the bad line
            Assert.Equal(mgr.ImagePathToVector3(image), GameObject.Find("BoundCube").transform.position);
            EngineHost.RunFor(15);
            Assert.Equal((1, 2), (loaded, inited));
        }
        finally { Leave(); }
    }

    [Fact]
    public void Range3DSwingEndsBackOnTee()
    {
        Enter(IVSceneEnum.DRIVINGRANGES3D_SCENE);
        try
        {
            var tee = IVGameData.CurrentPlayer.ball.transform.position;
            // Checked to three decimals, before the swing.
            Assert.Equal(0, Camera.main.transform.eulerAngles.x, 3); // the shot camera is level
            SQGConnector.Instance.Swing(65, 13, 0, 2000, 0);
            EngineHost.RunFor(15);
            // The shot must have stopped away from the tee, yet the ball is back on the tee when
            // the range resets.
            Assert.NotEqual(tee, IVGameData.ShotResult.StopPosition);
            Assert.Equal(tee, IVGameData.CurrentPlayer.ball.transform.position);
            Assert.Equal((1, 2), (loaded, inited));
        }
        finally { Leave(); }
    }
}
