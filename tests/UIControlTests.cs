// Tests of the particles and UI controls (issue 18), on objects built in Main as a scene file would.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UIControlTests
{
    static GameObject MainMenu()
    {
        TestHost.Start("Intro", 30);
        return GameObject.Find("MainCanvas");
    }

    [Fact]
    public void ParticlePoolReusesAndGrows()
    {
        MainMenu();
        var prefab = EngineHost.CreateAsset(() => new GameObject("Spark"));
        var main = prefab.AddComponent<ParticleSystem>().main;
        main.duration = 1; // back in the pool after 1.5 s
        main.startLifetime = 0.5f;
        var mgr = IVParticleSystemManager.Instance;
        mgr.SetParticle(prefab, 2); mgr.SetParticle(prefab, 2);
        var t = mgr.transform;
        int Active() => Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).gameObject.activeSelf);
        Assert.Equal((2, 0), (t.childCount, Active()));
        for (int i = 0; i < 3; i++) mgr.PlayParticle(prefab, Vector3.up, 2);
        Assert.Equal((3, 3), (t.childCount, Active()));
        Assert.Equal(2, t.GetChild(2).localScale.x);
        EngineHost.RunFor(1.6f);
        mgr.PlayBoundParticleEffect(prefab, Vector3.zero, 1.9f);
        Assert.Equal(0, Active());
        mgr.PlayBoundParticleEffect(prefab, Vector3.zero, 5);
        Assert.Equal((3, 1), (t.childCount, Active()));
        Assert.Equal(0.2f, Enumerable.Range(0, 3).Select(t.GetChild).First(c => c.gameObject.activeSelf).localScale.x, 3);
        EngineHost.RunFor(1.6f);
        IVGameEvent.RaiseEvent(IVGameEventEnum.ExitGame);
        EngineHost.Frame();
        mgr.PlayParticle(prefab, Vector3.zero);
        Assert.Equal(0, t.childCount);
    }

    [Fact]
    public void CanvasGroupAnimSelectDeselect()
    {
        var canvas = MainMenu().transform;
        CanvasGroup group = null;
        IVCanvasGroupAnim a = null;
        EngineHost.Build(() => a = Make.Add<IVCanvasGroupAnim>("A", canvas, ("_canvasGroup", new[] { group = Make.Add<CanvasGroup>("G", canvas) })));
        Assert.Equal(0.6f, group.alpha);
        EventSystem.current.SetSelectedGameObject(a.gameObject);
        ExecuteEvents.Execute(a.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        Assert.Equal((1f, true), (group.alpha, a.IsSelected));
        EngineHost.PressKeys(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal((0.6f, false), (group.alpha, a.IsSelected));
    }

    [Fact]
    public void ScrollGlidesToSelectedItem()
    {
        var canvas = MainMenu().transform;
        RectTransform content = null;
        IVScrollViewItem[] items = null;
        EngineHost.Build(() =>
        {
            content = Make.Go("Content", canvas).AddComponent<RectTransform>();
            Make.Add<IVScrollRectHelper>(content.gameObject, ("_targetRect", content));
            items = Enumerable.Range(0, 4).Select(i => Make.Add<IVScrollViewItem>(Make.Go("Item" + i, content))).ToArray();
            foreach (var it in items) it.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(500, 100);
        });
        EventSystem.current.SetSelectedGameObject(items[3].gameObject);
        EngineHost.PressKeys(KeyCode.DownArrow);
        EngineHost.RunFor(2);
        Assert.True(Vector2.Distance(new Vector2(0, 300), content.anchoredPosition) <= 0.05f);
        items[1].CallOnSelect();
        EngineHost.Wheel(1); // stops the glide
        EngineHost.RunFor(2);
        Assert.InRange(content.anchoredPosition.y, 101, 299);
    }

    [Fact]
    public void RadioTogglesKeepOneOn()
    {
        var canvas = MainMenu().transform;
        var group = Make.Add<ToggleGroup>("Group", canvas);
        IVSelectOptionRadioToggle R(string n) => Make.Add<IVSelectOptionRadioToggle>(n, canvas,
            ("_title", Make.Text(n + "Title", canvas).gameObject.AddComponent<IVLocalizedText>()), ("_toggle", Make.Add<Toggle>(n + "Toggle", canvas)));
        int calls = 0;
        R("A").Set("Front", true, group, () => calls++);
        R("B").Set("Back", false, group, () => calls++);
        GameObject.Find("BToggle").GetComponent<Toggle>().isOn = true;
        Assert.Equal((false, 2), (GameObject.Find("AToggle").GetComponent<Toggle>().isOn, calls));
        Assert.Equal("Back", GameObject.Find("BTitle").GetComponent<IVLocalizedText>().text);
    }

    [Fact]
    public void CameraWorkCycles()
    {
        TestHost.Start("Intro", 30);
        IVSceneController.ChangeSceneTo(IVSceneEnum.DRIVINGRANGES3D_SCENE);
        EngineHost.RunFor(20);
        var ctl = Object.FindAnyObjectByType<IVCameraWork3DController>();
        var work = Object.FindAnyObjectByType<IVCameraWork3D>();
        var text = GameObject.Find("CameraModeText").GetComponent<TMPro.TMP_Text>();
        ctl.ChangeMode(); ctl.ChangeMode();
        Assert.Equal(("Side", false, IVCameraWork3D.CameraFlightMoveType.Side), (text.text, work.RandomMode, work.FixedFlightMoveType));
        ctl.ChangeMode(); ctl.ChangeMode();
        Assert.Equal(("Random", true), (text.text, work.RandomMode));
    }

    [Fact]
    public void ScreenChangeToldOnce()
    {
        MainMenu();
        int told = 0;
        IVScreenManager.AddListener(() => told++);
        EngineHost.SetScreen(2560, 1440);
        EngineHost.Frame();
        Assert.Equal(0, told);
        EngineHost.RunFrames(3);
        Assert.Equal((1, new Vector2Int(2560, 1440)), (told, IVGraphicQualitySetter.ORIGINAL_RESOLUTION));
    }

    [Fact]
    public void Screen3DCapKeepsOriginal()
    {
        TestHost.Start("Intro", 30);
        IVSceneController.ChangeSceneTo(IVSceneEnum.DRIVINGRANGES3D_SCENE);
        EngineHost.RunFor(20);
        EngineHost.SetScreen(2560, 1440);
        EngineHost.RunFrames(4);
        Assert.Equal((1920, new Vector2Int(2560, 1440)), (Screen.width, IVGraphicQualitySetter.ORIGINAL_RESOLUTION));
    }
}
