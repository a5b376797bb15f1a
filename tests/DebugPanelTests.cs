// Tests of the debug panel: the S key's shot, GoTo and ShotCount, the unlock on the version text.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class DebugPanelTests
{
    /// <summary>
    /// The test-mode preference is written before CheckGameMode is called, so the debug panel
    /// exists once the chosen scene has run for the given seconds.
    /// </summary>
    static IVDebugger Panel(IVSceneEnum scene, float seconds)
    {
        TestHost.Start("Intro", 30);
        PlayerPrefs.SetInt("IVIsTestMode", 1);
        IVSceneController.CheckGameMode();
        IVSceneController.ChangeSceneTo(scene);
        EngineHost.RunFor(seconds);
        return Object.FindObjectOfType<IVDebugger>();
    }

    [Fact]
    public void ShotKeyReachesShotDone()
    {
        var panel = Panel(IVSceneEnum.DRIVINGRANGES_SCENE, 20);
        var rect = panel.GetComponent<RectTransform>();
        // The speed slider must start at 65 before the manual change to 40 and SetPreset(1), which
        // is expected to give 58.
        Assert.Equal(65, panel.speed.slider.value);
        panel.speed.slider.value = 40;
        panel.SetPreset(1); // every change shows in the other controls, not only the first
        Assert.Equal(58, panel.speed.slider.value);
        int done = 0;
        UnityAction onDone = () => done++;
        // The listener is removed again before the count is checked, so the static event keeps
        // nothing from this test.
        IVGameEvent.AddListener(IVGameEventEnum.ShotDone, onDone);
        EngineHost.PressKeys(KeyCode.S);
        EngineHost.RunFor(1);
        // One second after the S key the shot is in flight: the speed input is locked and the
        // panel has slid off to the left.
        Assert.False(panel.speed.input.interactable);
        Assert.True(rect.anchoredPosition.x < -390); // hidden on Shot
        EngineHost.RunFor(14);
        IVGameEvent.RemoveListener(IVGameEventEnum.ShotDone, onDone);
        Assert.Equal(1, done);
        Assert.True(panel.speed.input.interactable);
        Assert.Equal(0, rect.anchoredPosition.x); // back on InitializedScene
        // G on the range: no fairway or edge near a cup, so the ball stays (and the frame ends).
        var ball = IVGameData.CurrentPlayer.ball.transform.position;
        EngineHost.PressKeys(KeyCode.G);
        EngineHost.RunFor(1);
        Assert.Equal(ball, IVGameData.CurrentPlayer.ball.transform.position);
    }

    [Fact]
    public void GoToRefusesOffGroundAndShotCountClamps()
    {
        var panel = Panel(IVSceneEnum.GAME_SCENE, 30);
        var ball = IVGameData.CurrentPlayer.ball.transform;
        var tee = ball.position;
        // "500" and "x" must leave the ball on the tee and only "0" may move it, so the assert
        // expects position == tee exactly when x is not "0".
        foreach (var x in new[] { "500", "x", "0" })
        {
            panel.goToInputFieldX.text = x;
            panel.goToInputFieldY.text = "0";
            panel.goToInputFieldZ.text = "200";
            panel.GoTo();
            EngineHost.RunFor(1);
            Assert.Equal(x != "0", ball.position == tee);
        }
        int par = IVGolfCourseManager.Instance.CurrentHolePar;
        // With par 4, for example, 20 is cut to 4 * 2 - 1 = 7, and -50 is raised to 0.
        panel.ShotCount(20);
        Assert.Equal(par * 2 - 1, IVGameData.CurrentPlayer.shotCount);
        panel.ShotCount(-50);
        Assert.Equal(0, IVGameData.CurrentPlayer.shotCount);
    }

    [Fact]
    public void UnlockGoesThroughThePhases()
    {
        TestHost.Start("Intro", 30);
        var ui = Object.FindObjectOfType<IVVersionUI>();
        var app = GameObject.Find("AppVersion").GetComponent<TMP_Text>();
        Assert.Equal("App Version " + Application.version, app.text);
        // Each phase step takes three ActivateDebugger calls; Taps gives seven mouse presses at
        // (10, 10), one frame each.
        void Activate() { for (int i = 0; i < 3; i++) ui.ActivateDebugger(); }
        void Taps() { for (int i = 0; i < 7; i++) { EngineHost.SetMouse(new Vector3(10, 10, 0)); EngineHost.MouseDown(0); EngineHost.Frame(); } }
        PlayerPrefs.SetInt("IVIsTestMode", 1);
        Activate();
        Assert.Equal(0, ui._debugPhase); // already in test mode
        PlayerPrefs.SetInt("IVIsTestMode", 0);
        Activate();
        Assert.Equal(Color.yellow, app.color);
        // Waiting past 5 seconds with no taps drops the unlock back to phase 0, so the sequence
        // starts again.
        EngineHost.RunFor(5.1f);
        Assert.Equal(0, ui._debugPhase); // timed out
        Activate();
        Taps();
        Assert.Equal(Color.magenta, app.color);
        Activate();
        Assert.Equal(Color.red, app.color);
        Assert.True(IVDebugManager.TEST_MODE);
        Taps();
        // The final taps store test mode in the preferences and ask the application to quit.
        Assert.Equal(1, PlayerPrefs.GetInt("IVIsTestMode"));
        Assert.True(EngineHost.QuitRequested);
    }
}
