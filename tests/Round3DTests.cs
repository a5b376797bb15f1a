// Tests of the 18-hole round in 3D, through the host's builders.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using S = IVGameSettingManager;

public class Round3DTests
{
    // A material's property (the stand-in keeps them in a private dictionary; the game only writes them).
    internal static object Prop(Transform t, string name) => ((Dictionary<string, object>)typeof(Material)
        .GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t.GetComponent<Renderer>().sharedMaterial))[name];

    static string Euler(string name) => GameObject.Find(name).transform.eulerAngles.ToString();

    [Fact]
    public void Hole1SetUpIn3DAndShotsChooseView()
    {
        TestHost.Start("Intro", 30);
        S.GM_Course = S.GM_Front9Hole = S.GM_Back9Hole = 2;
        IVSceneController.CheckGameMode();
        Random.InitState(3);
        IVSceneController.ChangeSceneTo(IVSceneEnum.GAME3D_SCENE);
        EngineHost.RunFor(30);

        var hole = Object.FindObjectOfType<IVHoleAsset3DController>();
        Assert.Equal(0, IVGolfCourseManager.Instance.HoleNum);
        Assert.Equal("Highland01_Course", hole.Course.name);
        Assert.True(hole.CheckSetDone());
        var render = GameObject.Find("Highland01_onemesh_render");
        Assert.Equal(LayerMask.NameToLayer("Grid"), render.layer);
        Assert.Empty(render.GetComponentsInChildren<MeshCollider>());
        var course = hole.Course.Course.transform;
        Assert.Equal(Mathf.PI / 2, (float)Prop(course.Find("hole01_fairway"), "_RotationDegrees"), 3);
        Assert.Equal(Mathf.PI / 2, (float)Prop(course.Find("hole01_greenfringe"), "_RotationDegrees_g"), 3);
        Assert.Equal(Mathf.PI / 2, (float)Prop(course.Find("hole01_semirough"), "_RotationDegrees_r"), 3);
        Assert.Equal((Vector4)IVGameData.HolecupPosition, Prop(course.Find("hole01_green"), "_HolecupPosition"));
        Assert.Equal("(45.00, 120.00, 0.00)", Euler("UniStorm Sun"));
        Assert.Equal("(50.00, 330.00, 0.00)", Euler("Land Light"));

        // Tee shot: far from the green, so the free camera 1.7 above the ball, facing the cup.
        var cam = Object.FindObjectOfType<IVCameraWork3D>().transform;
        SQGConnector.Instance.Connect();
        SQGConnector.Instance.Swing(65, 13, 0, 2000, 0);
        EngineHost.RunFor(15);
        Assert.True(IVGameData.CurrentPlayer.nextShotUseCubemap);
        Assert.True(Vector3.Distance(IVGameData.BallStartPosition + Vector3.up * 1.7f, cam.position) < 0.01f);
        Assert.Equal(IVGameData.TargetDirection, Mathf.RoundToInt(cam.eulerAngles.y));

        // Onto the fringe: the 360 camera behind the ball at the target direction; aim rotation
        // turns it about the ball, which stays mid-view 1 m ahead.
        SQGConnector.Instance.Swing(36, 25, 0, 5000, 0);
        EngineHost.RunFor(15);
        Assert.False(IVGameData.CurrentPlayer.nextShotUseCubemap);
        Assert.Equal(IVGameData.TargetDirection, Mathf.RoundToInt(cam.eulerAngles.y));
        GameObject.Find("RotateRightButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(IVGameData.TargetDirection + IVGameData.RotateDirection, Mathf.RoundToInt(cam.eulerAngles.y));
        var view = cam.GetComponent<Camera>().WorldToViewportPoint(IVGameData.BallStartPosition);
        Assert.True(Vector3.Distance(new Vector3(0.5f, 0.5f, 1.04f), view) < 0.01f);
        Assert.NotEqual(0, IVGameData.RotateDirection);

        // Holed putt: the replay camera 3 past the cup (from the front tee), 1.7 up.
        GameObject.Find("RotateLeftButton").GetComponent<Button>().onClick.Invoke();
        SQGConnector.Instance.Swing(4.5f, 0, 0, 0, 0);
        EngineHost.RunFor(6);
        var front = Object.FindObjectOfType<IVHoleAsset3DController>().FrontTee.position;
        var behind = IVGameData.HolecupPosition + (IVGameData.HolecupPosition - front).normalized * 3 + Vector3.up * 1.7f;
        Assert.True(Vector3.Distance(behind, cam.position) < 0.01f);
        Assert.Contains("Enter State:: IVGame3DReplayState", TestHost.Log);
    }

    [Fact]
    public void HoleWithoutBackTeePlaysBackFromFront()
    {
        TestHost.Start("Intro", 30);
        // Hole 1's back tee moved out of Tee: three tees there, five children on the info root.
        var handle = UnityEngine.AddressableAssets.Addressables.LoadAssetsAsync<GameObject>("highland01",
            go => { if (go.name.EndsWith("_info")) go.transform.Find("Tee").Find("Back").SetParent(go.transform); });
        EngineHost.RunFrames(1);
        UnityEngine.AddressableAssets.Addressables.Release(handle);
        Scenes.Players[0].tee = TeeOption.Back;
        S.GM_Course = S.GM_Front9Hole = S.GM_Back9Hole = 2;
        IVSceneController.CheckGameMode();
        IVSceneController.ChangeSceneTo(IVSceneEnum.GAME3D_SCENE);
        EngineHost.RunFor(30);

        var hole = Object.FindObjectOfType<IVHoleAsset3DController>();
        Assert.True(hole.CheckSetDone());
        Assert.Equal(IVUtil.GetFieldBallPosition(hole.FrontTee.position), IVGameData.BallStartPosition);
        Assert.Equal(Mathf.PI / 2, (float)Prop(hole.Course.Course.transform.Find("hole01_fairway"), "_RotationDegrees"), 3);
    }
}
