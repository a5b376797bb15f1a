// Tests of the particles and UI controls, on the objects the host places in Main and the 3D scenes.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UIControlTests
{
    /// <summary>
    /// Boots the Intro scene for 30 simulated seconds, then switches to the 3D driving range and
    /// runs 20 more seconds so its objects, including the particle pool and camera controller,
    /// exist before a test looks them up.
    /// </summary>
    static void DrivingRange3D()
    {
        TestHost.Start("Intro", 30);
        IVSceneController.ChangeSceneTo(IVSceneEnum.DRIVINGRANGES3D_SCENE);
        EngineHost.RunFor(20);
    }

    [Fact]
    public void ParticlePoolReusesAndGrows()
    {
        DrivingRange3D();
        var prefab = GameObject.Find("BoundParticle"); // duration 1 s, start lifetime 0.5 s
        var mgr = IVParticleSystemManager.Instance;
        // Registering the same prefab twice with a count of 2 must leave only two pooled children,
        // so a repeated registration adds no copies.
        mgr.SetParticle(prefab, 2); mgr.SetParticle(prefab, 2);
        var t = mgr.transform;
        int Active() => Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).gameObject.activeSelf);
        Assert.Equal((2, 0), (t.childCount, Active()));
        // Three plays against a pool of two make it grow by one, and every copy is then active.
        for (int i = 0; i < 3; i++) mgr.PlayBoundParticleEffect(prefab, Vector3.zero, 6);
        Assert.Equal((3, 3), (t.childCount, Active()));
        // The copy added by growth still takes the size passed to the play call.
        Assert.Equal(0.24f, t.GetChild(2).localScale.x, 3);
        // The effect lasts 1 s plus a 0.5 s start lifetime, about 1.5 s in all, so at 1.45 s all
        // three copies are still active and by 1.55 s all have gone idle.
        EngineHost.RunFor(1.45f);
        Assert.Equal(3, Active());
        EngineHost.RunFor(0.1f);
        // A play with this size activates no copy.
        mgr.PlayBoundParticleEffect(prefab, Vector3.zero, 1.9f);
        Assert.Equal(0, Active());
        // An idle copy is reused, so the pool stays at three with one active.
        mgr.PlayBoundParticleEffect(prefab, Vector3.zero, 6);
        Assert.Equal((3, 1), (t.childCount, Active()));
        EngineHost.RunFor(1.6f);
        // After the ExitGame event and one frame, the pool has no children and a later
        // PlayParticle adds none.
        IVGameEvent.RaiseEvent(IVGameEventEnum.ExitGame);
        EngineHost.Frame();
        mgr.PlayParticle(prefab, Vector3.zero);
        Assert.Equal(0, t.childCount);
    }

    [Fact]
    public void ImageGlowAnimSelectDeselect()
    {
        TestHost.Start("Intro", 30);
        var item = GameObject.Find("IVImageGlowAnim");
        var (image, anim) = (item.GetComponent<Image>(), item.GetComponent<IVImageGlowAnim>());
        // With the item selected, a pointer exit must leave it at full alpha; Escape then dims it
        // to 0.7 without dropping the selection, and only clearing the selection deselects it.
        EventSystem.current.SetSelectedGameObject(item);
        ExecuteEvents.Execute(item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        Assert.Equal(1f, image.color.a);
        EngineHost.PressKeys(KeyCode.Escape); // Back only dims
        EngineHost.Frame();
        Assert.Equal((0.7f, true), (image.color.a, anim.IsSelected));
        EventSystem.current.SetSelectedGameObject(null);
        Assert.False(anim.IsSelected);
    }

    [Fact]
    public void ScrollGlidesToSelectedItem()
    {
        TestHost.Start("Intro", 30);
        var content = Object.FindAnyObjectByType<IVScrollRectHelper>().GetComponent<RectTransform>();
        var list = GameObject.Find("MenuList");
        EventSystem.current.SetSelectedGameObject(GameObject.Find("IVImageScaleUpAnim")); // sixth item, below the view
        // The item lies below the view, so moving down from it starts a glide that must settle
        // within 0.05 of y 500 after 2 s.
        EngineHost.PressKeys(KeyCode.DownArrow);
        EngineHost.RunFor(2);
        Assert.True(Vector2.Distance(new Vector2(0, 500), content.anchoredPosition) <= 0.05f);
        // Selecting another item starts a new glide, which the wheel input must stop: the content
        // ends strictly between 101 and 499, neither back at the top nor still at 500.
        GameObject.Find("IVFontGlowAnim").GetComponent<IVScrollViewItem>().CallOnSelect();
        ExecuteEvents.Execute(list, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        EngineHost.Wheel(-1); // stops the glide, scrolls the list under the pointer
        EngineHost.RunFor(2);
        Assert.InRange(content.anchoredPosition.y, 101, 499);
        Assert.Equal(0.5f, list.GetComponent<ScrollRect>().verticalNormalizedPosition);
    }

    [Fact]
    public void RadioTogglesKeepOneOn()
    {
        var log = TestHost.Start("Intro", 30);
        // Turning Option 2 on must turn Option 1 off, update the title text and log the choice
        // exactly once.
        GameObject.Find("OptionToggle2").GetComponent<Toggle>().isOn = true;
        Assert.Equal((false, "Option 2"), (GameObject.Find("OptionToggle1").GetComponent<Toggle>().isOn, GameObject.Find("OptionToggle2Title").GetComponent<IVLocalizedText>().text));
        Assert.Single(log, "Option chosen: Option 2");
    }

    [Fact]
    public void CameraWorkCycles()
    {
        DrivingRange3D();
        var ctl = Object.FindAnyObjectByType<IVCameraWork3DController>();
        var work = Object.FindAnyObjectByType<IVCameraWork3D>();
        var text = GameObject.Find("CameraModeText").GetComponent<TMPro.TMP_Text>();
        // Two mode changes reach the fixed Side flight with random mode off, and two more bring
        // back Random.
        ctl.ChangeMode(); ctl.ChangeMode();
        Assert.Equal(("Side", false, IVCameraWork3D.CameraFlightMoveType.Side), (text.text, work.RandomMode, work.FixedFlightMoveType));
        ctl.ChangeMode(); ctl.ChangeMode();
        Assert.Equal(("Random", true), (text.text, work.RandomMode));
    }

    [Fact]
    public void ScreenChangeToldAndCapped()
    {
        DrivingRange3D();
        int told = 0;
        IVScreenManager.AddListener(() => told++);
        // No listener is told in the frame of the size change itself; within four more frames it
        // is told twice, the width ends at 1920, and the pre-cap size is kept as the original
        // resolution.
        EngineHost.SetScreen(2560, 1440);
        EngineHost.Frame();
        Assert.Equal(0, told);
        EngineHost.RunFrames(4);
        // One notice per size change (the screen's, then the 3D cap's); the original size is kept.
        Assert.Equal((2, 1920, new Vector2Int(2560, 1440)), (told, Screen.width, IVGraphicQualitySetter.ORIGINAL_RESOLUTION));
    }
}
