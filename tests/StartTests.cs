// Tests of the start: start-up to Main and the loading screen into a play scene, through the host's builders.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpReachesMain()
    {
        // Start returns the host's log lines, which the checks read directly.
        var log = TestHost.Start("Intro", 30);
        Assert.Contains(log, l => l.StartsWith("Localized Done."));
        Assert.Contains(log, l => l.StartsWith("CheckAsset3DSize Done."));
        Assert.Equal(IVSceneEnum.MAIN_SCENE, IVSceneController.CurrentScene);
        Assert.NotNull(Object.FindObjectOfType<IVMainCanvas>());
        // Reaching Main removed the intro object.
        Assert.Null(Object.FindObjectOfType<IVIntro>());
    }

    [Fact]
    public void LoadingScreenLoadsPlayScene()
    {
        TestHost.Start("Intro", 30);
        int unloaded = 0;
        UnityAction onUnloaded = () => unloaded++;
        IVGameEvent.AddListener(IVGameEventEnum.LoadingSceneUnloaded, onUnloaded);
        IVSceneController.ChangeSceneTo(IVSceneEnum.DRIVINGRANGES_SCENE);
        // After one frame the loading screen shows the target scene's title.
        EngineHost.Frame();
        Assert.Equal("DRIVINGRANGES", GameObject.Find("TitleText").GetComponent<TMP_Text>().text);
        EngineHost.RunFor(20);
        // Removed right after the run, so later tests don't bump this local counter.
        IVGameEvent.RemoveListener(IVGameEventEnum.LoadingSceneUnloaded, onUnloaded);
        Assert.NotNull(Object.FindObjectOfType<IVDrivingRangeSceneManager>());
        Assert.Null(Object.FindObjectOfType<IVLoadingSystem>());
        // The loading screen is gone and announced its unload exactly once.
        Assert.Equal(1, unloaded);
    }
}
