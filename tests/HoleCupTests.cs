// Tests of the hole cup (placing, fitting, hole-in, concede) and the pin marker, in the near-pin scene.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class HoleCupTests
{
    static int holeIn, concede, layerAtHoleIn;
    static readonly UnityAction OnHoleIn = () => { holeIn++; layerAtHoleIn = IVGameData.CurrentPlayer.ball.layer; }, OnConcede = () => concede++;

    static void Enter()
    {
        TestHost.Start("Intro", 30);
        IVSceneController.ChangeSceneTo(IVSceneEnum.NEARPIN3D_SCENE);
        EngineHost.RunFor(20);
    }

    // Putts from `from` m short of the cup straight at it: (hole-ins, concedes).
    static (int, int) Putt(float from, float speed)
    {
        var cup = IVGameData.HolecupPosition;
        IVGameData.CurrentPlayer.ball.transform.position = cup + (IVGameData.BallStartPosition - cup).normalized * from + Vector3.up * 0.02f;
        holeIn = concede = 0;
        IVGameEvent.AddListener(IVGameEventEnum.HoleIn, OnHoleIn);
        IVGameEvent.AddListener(IVGameEventEnum.Concede, OnConcede);
        SQGConnector.Instance.Swing(speed, 0, 0, 0, 0);
        EngineHost.RunFor(10);
        IVGameEvent.RemoveListener(IVGameEventEnum.HoleIn, OnHoleIn);
        IVGameEvent.RemoveListener(IVGameEventEnum.Concede, OnConcede);
        return (holeIn, concede);
    }

    static (float, float) Size(Transform b) => (Mathf.Round(b.localScale.x * 100) / 100, Mathf.Round(b.localScale.y * 100) / 100);

    static float CupTop()
    {
        var cup = Object.FindObjectOfType<IVHolecupController>().GetHoleCup();
        return cup.GetComponent<MeshFilter>().mesh.vertices.Max(v => cup.transform.TransformPoint(v).y) - IVGameData.HolecupPosition.y;
    }

    [Fact]
    public void SlowBallHolesOutFastBallRollsOver()
    {
        Enter();
        Assert.Equal(-0.00125f, CupTop(), 5);
        Assert.Equal((1, 0), Putt(1.5f, 1.5f));
        Assert.Contains("Sound: HoleIn", TestHost.Log);
        Assert.Equal(LayerMask.NameToLayer("Ignore Onemesh"), layerAtHoleIn); // dropped through the ground
        Assert.Equal(-0.00125f, CupTop(), 5); // refitted from the original shape at the next cup
        Assert.Equal((0, 0), Putt(1.5f, 3f));
        Assert.Equal(LayerMask.NameToLayer("Ball"), IVGameData.CurrentPlayer.ball.layer);
    }

    [Fact]
    public void ConcedeWithinRadiusLessMarginOnlyInPlay()
    {
        Enter();
        Assert.Equal((0, 1), Putt(1.5f, 0.85f)); // stops about 0.83 away
        Assert.Equal((0, 0), Putt(1.5f, 0.75f)); // about 0.97: in the 1 m trigger, beyond 0.9
        IVGameData.NeedReplay = true; // each SetPlayer resets it
        Assert.Equal((0, 0), Putt(1.5f, 0.85f));
        IVGameData.NeedReplay = true;
        Assert.Equal((0, 0), Putt(1.5f, 1.5f)); // a replay's hole-in raises nothing
        IVGameData.CurrentPlayer.holeEnd = true;
        Assert.Equal((0, 0), Putt(1.5f, 0.85f));
        IVGameData.CurrentPlayer.holeEnd = false; // a shared player asset
    }

    [Fact]
    public void PinMarkerAt40m()
    {
        TestHost.Start("Intro", 30);
        IVGameSettingManager.DistanceUnit = DistanceUnitOption.Meter;
        IVGameSettingManager.NP_DistanceMode = DistanceModeOption.Fixed;
        IVGameSettingManager.NP_DistanceFixed = 3;
        IVSceneController.ChangeSceneTo(IVSceneEnum.NEARPIN3D_SCENE);
        EngineHost.RunFor(20);
        var ball = IVGameData.BallStartPosition; var cup = IVGameData.HolecupPosition;
        Assert.Equal(40, IVUtil.DistanceXZ(ball, cup), 2);
        var body = Object.FindObjectOfType<IVHoleCupBody>().transform;
        // The shot camera looks down at the ball: the marker's foot is over the 75% line, so a tenth.
        Assert.Equal((4f, 0.2f), Size(body));
        var cam = Camera.main.transform;
        var dir = new Vector3(cup.x - ball.x, 0, cup.z - ball.z).normalized;
        cam.position = ball - dir * 20 + Vector3.up;
        cam.rotation = Quaternion.LookRotation(dir);
        IVGameEvent.RaiseEvent(IVGameEventEnum.InitializedScene);
        Assert.Equal((4f, 2f), Size(body));
        Assert.Equal(cup.y + 2.05f + 2 / 1.3f, body.position.y, 3);
        Assert.Equal(0, body.eulerAngles.x, 3);
        Assert.Equal(Quaternion.LookRotation(-dir).eulerAngles.y, body.eulerAngles.y, 0);
    }
}
