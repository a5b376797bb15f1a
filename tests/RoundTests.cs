// Tests of the 18-hole round on panoramas (GAME_SCENE), through the host's scene builders.
using UnityEngine;
using UnityEngine.Events;
using VELSALIO.Web;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// Counters bumped by the event listeners. They are static, so Round resets them for each test.
    /// </summary>
    static int changeHole, gameEnd, replayDone;
    /// <summary>
    /// Kept as fields so that Run can remove the same delegate instances it added.
    /// </summary>
    static readonly UnityAction OnChange = () => changeHole++, OnEnd = () => gameEnd++, OnReplay = () => replayDone++;

    /// <summary>Signs in a user with 10 credits, sets up a two-player round and runs hole 1's setup.</summary>
    static IVDebugger Round(bool pay)
    {
        TestHost.Start("Intro", 30);
        IVGameEvent.AddListener(IVGameEventEnum.ChangeHole, OnChange);
        IVGameEvent.AddListener(IVGameEventEnum.GameEnd, OnEnd);
        IVGameEvent.AddListener(IVGameEventEnum.ReplayDone, OnReplay);
        IVDebugManager.Instance.SetTestMode();
        IVUserManager.Instance.Login("{\"uuid\":\"u1\",\"username\":\"t\",\"wallets\":[{\"type\":\"Credit\",\"balance\":10}]}");
        IVGameSettingManager.GM_NumOfPlayer = GM_NumOfPlayerOption.Two;
        IVGameSettingManager.GM_WindStrength = GM_WindStrengthOption.Medium;
        // Decides whether the credit charge succeeds: true leads to the paid path, false to the
        // error popup.
        Api.PayForTests = pay;
        changeHole = gameEnd = replayDone = 0;
        IVSceneController.CheckGameMode();
        IVSceneController.ChangeSceneTo(IVSceneController.CurrentScene);
        EngineHost.RunFor(30);
        Assert.Equal(0, IVGolfCourseManager.Instance.HoleNum);
        // A Medium wind setting gives a wind speed between 2 and 5.
        Assert.InRange(IVGameData.WindSpeed, 2, 5);
        return Object.FindObjectOfType<IVDebugger>();
    }

    /// <summary>
    /// The finally block removes the listeners even when an assertion throws, so that later tests
    /// don't bump these counters.
    /// </summary>
    static void Run(System.Action body)
    {
        try { body(); }
        finally
        {
            IVGameEvent.RemoveListener(IVGameEventEnum.ChangeHole, OnChange);
            IVGameEvent.RemoveListener(IVGameEventEnum.GameEnd, OnEnd);
            IVGameEvent.RemoveListener(IVGameEventEnum.ReplayDone, OnReplay);
        }
    }

    [Fact]
    public void PaidHoleEndChargesAndSetsNextHole() => Run(() =>
    {
        Round(true).Next();
        EngineHost.RunFor(5);
        Assert.Equal(1, IVGolfCourseManager.Instance.HoleNum);
        // 10 - 2 = 8: the paid hole change charged two credits.
        Assert.Equal(8, IVUserManager.Instance.CreditBalance);
        Assert.Equal(1, changeHole);
        Assert.Contains(Api.UploadedActivities, a => a.activity.activity == "Credit Changed");
        // The player's new hole position is the cup just placed for hole 2.
        Assert.Equal(IVGameData.HolecupPosition, IVGameData.CurrentPlayer.newHolePos);
    });

    [Fact]
    public void UnpaidHoleEndOpensErrorPopupAndWaits() => Run(() =>
    {
        Round(false).Next();
        EngineHost.RunFor(5);
        Assert.NotNull(Object.FindObjectOfType<IVErrorPopup>());
        // Without payment the round waits: still hole 0, no credits taken and no ChangeHole event.
        Assert.Equal(0, IVGolfCourseManager.Instance.HoleNum);
        Assert.Equal(10, IVUserManager.Instance.CreditBalance);
        Assert.Equal(0, changeHole);
    });

    [Fact]
    public void FarthestPlaysNextHoledBallScoresAndReplays() => Run(() =>
    {
        // No hole end happens here, so whether the round is paid does not matter.
        Round(false);
        var p1 = IVGameData.CurrentPlayer;
        SQGConnector.Instance.Swing(45, 13, 0, 2500, 0);
        EngineHost.RunFor(20);
        Assert.NotSame(p1, IVGameData.CurrentPlayer);
        SQGConnector.Instance.Swing(66, 13, 0, 2500, 0); // the second player's ball goes past
        EngineHost.RunFor(20);
        Assert.Same(p1, IVGameData.CurrentPlayer); // the farthest from the cup plays next
        // A putt from 1.5 m short of the cup rolls in through the cup's trigger.
        var cup = IVGameData.HolecupPosition;
        // Puts the ball 1.5 m short of the cup on the line toward the start point, 2 cm up.
        p1.ball.transform.position = cup + (IVGameData.BallStartPosition - cup).normalized * 1.5f + Vector3.up * 0.02f;
        SQGConnector.Instance.Swing(1.5f, 0, 0, 0, 0);
        EngineHost.RunFor(20);
        // Two strokes on the first hole; the total is strokes minus par.
        Assert.Equal(2, p1.scoreArray[0]);
        Assert.Equal(2 - IVGolfCourseManager.Instance.CurrentHolePar, p1.totalScore);
        Assert.Equal(1, replayDone);
        // The replay ran once, cleared NeedReplay and passed the turn to the other player.
        Assert.False(IVGameData.NeedReplay);
        Assert.NotSame(p1, IVGameData.CurrentPlayer);
    });

    [Fact]
    public void RoundEndsWithGameEndAfterHole18() => Run(() =>
    {
        var debugger = Round(true);
        // The field is one-based: typing "18" gives HoleNum 17.
        debugger.toHoleInputField.text = "18";
        debugger.ToHole();
        EngineHost.RunFor(5);
        Assert.Equal(17, IVGolfCourseManager.Instance.HoleNum);
        debugger.Next();
        EngineHost.RunFor(5);
        Assert.Equal(1, changeHole);
        Assert.Equal(1, gameEnd);
        // 10 - 6 = 4 credits: two for the jump and two for the final hole end, which raised one
        // ChangeHole together with GameEnd.
        Assert.Equal(6, IVUserManager.Instance.CreditBalance);
    });
}
