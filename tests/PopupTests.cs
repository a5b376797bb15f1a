// Tests of the error popup, the popup stack and the remote's Back key, through the host's scenes.
using System.Linq;
using UnityEngine;
using VELSALIO.Web;
using Xunit;

public class PopupTests
{
    /// <summary>
    /// Counts calls of the retry callback made by Error(). It is static, so it carries over between
    /// tests; BackClosesTopPopupButSparesWaitingPopup resets it and expects it to stay 0.
    /// </summary>
    static int retried;
    static IVPopupManager M => IVPopupManager.Instance;
    /// <summary>
    /// Builds the host command by concatenation, so Click("RetryButton") sends "click RetryButton".
    /// </summary>
    static void Click(string name) => Program.Run("click " + name); // inside a frame, as the event system clicks
    /// <summary>
    /// Each call makes a fresh download error and a fresh callback whose retry increments retried
    /// and whose quit type is GoToMain.
    /// </summary>
    static void Error() => IVErrorManager.Instance.RaiseError(new IVException(default, IVErrorWork.Download, null),
        new IVRetryCallback(() => retried++, IVRetryCallback.QuitType.GoToMain));
    static void Back() { EngineHost.PressKeys(KeyCode.Escape); EngineHost.RunFrames(3); }

    [Fact]
    public void UnpaidCreditRetriesAndQuitGoesToMain()
    {
        TestHost.Start("Intro", 30);
        IVDebugManager.Instance.SetTestMode();
        IVSceneController.CheckGameMode();
        IVSceneController.ChangeSceneTo(IVSceneController.CurrentScene);
        EngineHost.RunFor(30);
        // The debugger's Next ends the hole as in RoundTests; here the credit charge is refused,
        // so an error popup opens.
        Object.FindObjectOfType<IVDebugger>().Next();
        EngineHost.RunFor(3);
        var popup = Object.FindObjectOfType<IVErrorPopup>();
        Assert.Equal("MainCanvas", popup.transform.parent.name);
        Click("RetryButton");
        EngineHost.RunFor(1);
        // The retry charged again, was refused again, and opened a new popup.
        Assert.Equal(2, Api.UseCreditCalls.Count);
        // Unity's equality makes a destroyed object compare equal to null, so the first popup was
        // destroyed and a different one now exists.
        Assert.True(popup == null && Object.FindObjectOfType<IVErrorPopup>() != null);
        // The count stays at 1, so the new popup replaced the old one on the stack rather than
        // stacking on it.
        Assert.Equal(1, M.PopupCount);
        Click("QuitButton");
        EngineHost.RunFor(20);
        Assert.Equal(IVSceneEnum.MAIN_SCENE, IVSceneController.CurrentScene);
        Assert.Equal(0, M.PopupCount);
    }

    [Fact]
    public void FailedCommonDownloadRestartsIntroOnRetryAndQuitQuits()
    {
        TestHost.Start("Intro", 0);
        EngineHost.RegisterAddressable("Putting_ImageList", null); // only the common download loads it
        EngineHost.RunFor(30);
        Click("RetryButton");
        EngineHost.RunFor(30);
        // One line from the first failed download and one from the retry, which reran the intro's
        // common download.
        Assert.Equal(2, TestHost.Log.Count(l => l.StartsWith("Common Asset Download Done. False")));
        Assert.Single(Object.FindObjectsOfType<IVErrorPopup>());
        Click("QuitButton");
        // Quit here requests the application's exit, whereas in the first test it changed the
        // scene to Main.
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void BackClosesTopPopupButSparesWaitingPopup()
    {
        TestHost.Start("Intro", 0.1f);
        retried = 0;
        Error();
        Back(); // not listened to before Main
        var early = Object.FindObjectOfType<IVErrorPopup>();
        Assert.NotNull(early);
        early.Close();
        EngineHost.RunFor(30);
        Assert.Equal(IVSceneEnum.MAIN_SCENE, IVSceneController.CurrentScene);
        M.ShowWaitingPopup();
        // Two waiting calls and two errors leave a count of 2: one waiting popup and one error
        // popup, so the repeated waiting call also adds nothing.
        M.ShowWaitingPopup();
        Error();
        Error(); // dropped while one is open
        Assert.Equal(2, M.PopupCount);
        EngineHost.PressKeys(KeyCode.Escape);
        EngineHost.Frame();
        Assert.NotNull(Object.FindObjectOfType<IVErrorPopup>()); // closed one frame later
        EngineHost.RunFrames(2);
        Assert.Null(Object.FindObjectOfType<IVErrorPopup>());
        Assert.Equal(1, M.PopupCount);
        // The waiting popup is now on top, and Back leaves it open.
        Back();
        Assert.Equal(1, M.PopupCount);
        M.CloseWaitingPopup();
        EngineHost.Frame();
        Assert.Equal(0, M.PopupCount);
        Back(); // nothing to close
        Assert.Equal(0, retried);
    }

    [Fact]
    public void StackDropsDestroyedPopupsAndPopsOnlyTheTop()
    {
        TestHost.Start("Intro", 30);
        M.ShowWaitingPopup();
        var waiting = Object.FindObjectOfType<IVBasePopup<bool>>();
        Error();
        // Stack order: the waiting popup at the bottom, the error popup on top.
        M.PopPopup(waiting); // not the top: kept
        Assert.Equal(2, M.PopupCount);
        // The true argument includes inactive objects in the search.
        Object.Destroy(Object.FindObjectOfType<IVErrorPopup>(true).gameObject);
        // The stack notices the destroyed popup after a frame and drops it.
        EngineHost.Frame();
        Assert.Equal(1, M.PopupCount);
        Object.Destroy(waiting.gameObject);
        EngineHost.Frame();
        Assert.Equal(0, M.PopupCount);
    }
}
