// Tests of the shot UI: ready zone, shot notice, aim rotation, scoreboard.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ShotUITests
{
    /// <summary>
    /// Only GAME_SCENE gets two players, course 1 and CheckGameMode; every scene then connects the
    /// device and runs two more seconds.
    /// </summary>
    static SQGConnector Play(IVSceneEnum scene)
    {
        TestHost.Start("Intro", 30);
        if (scene == IVSceneEnum.GAME_SCENE)
        {
            IVGameSettingManager.GM_NumOfPlayer = GM_NumOfPlayerOption.Two;
            IVGameSettingManager.GM_Course = IVGameSettingManager.GM_Front9Hole = IVGameSettingManager.GM_Back9Hole = 1;
            IVSceneController.CheckGameMode();
        }
        IVSceneController.ChangeSceneTo(scene);
        EngineHost.RunFor(30);
        SQGConnector.Instance.Connect();
        EngineHost.RunFor(2);
        return SQGConnector.Instance;
    }

    static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>The clip IVSoundManager played last, from its log line.</summary>
    static string LastSound() => TestHost.Log.LastOrDefault(l => l.StartsWith("Sound: "))?.Substring("Sound: ".Length);

    [Fact]
    public void ReadyZoneEvents()
    {
        var dev = Play(IVSceneEnum.DRIVINGRANGES_SCENE);
        int ready = 0, unready = 0;
        IVGameEvent.AddListener(IVGameEventEnum.ShotReady, () => ready++);
        IVGameEvent.AddListener(IVGameEventEnum.ShotUnready, () => unready++);
        dev.SetBallStatus(IVBallReadyStatus.Found, 90, 300, 0);
        // With these status values the test expects the ball icon at (150, -60).
        Assert.Equal(new Vector2(150, -60), GameObject.Find("BallIcon").GetComponent<RectTransform>().anchoredPosition);
        dev.SetBallStatus(IVBallReadyStatus.BallReady, 0, 0, 0);
        dev.SetBallStatus(IVBallReadyStatus.BallReady, 0, 0, 0);
        // The second BallReady in a row raises no second ShotReady.
        Assert.Equal((1, 0, "ShotReady"), (ready, unready, LastSound()));
        dev.SetBallStatus(IVBallReadyStatus.NoFound, 0, 0, 0);
        dev.SetBallStatus(IVBallReadyStatus.BallReady, 0, 0, 0);
        EngineHost.RunFor(2.1f);
        // NoFound raised ShotUnready and the next BallReady raised ShotReady again; after 2.1 s
        // the ready zone is gone.
        Assert.Equal((2, 1), (ready, unready));
        Assert.Null(GameObject.Find("ReadyZone"));
        dev.Swing(65, 13, 0, 2000, 0);
        dev.SetBallStatus(IVBallReadyStatus.NoFound, 0, 0, 0);
        dev.SetBallStatus(IVBallReadyStatus.BallReady, 0, 0, 0);
        // During the shot, status changes raise no events.
        Assert.Equal((2, 1), (ready, unready));
        EngineHost.RunFor(15);
        IVGameData.CurrentPlayer.currentClub = IVClubInfoManager.Instance.ClubInfos.First(c => c.isSwingStick);
        dev.SetBallStatus(IVBallReadyStatus.BallReady, 0, 0, 0);
        // With the swing stick as club, BallReady raises nothing and plays the stick sound;
        // StickReady then raises ShotReady.
        Assert.Equal((2, "StickBallReady"), (ready, LastSound()));
        Assert.NotNull(GameObject.Find("Stick"));
        dev.SetBallStatus(IVBallReadyStatus.StickReady, 0, 0, 0);
        Assert.Equal(3, ready);
    }

    [Fact]
    public void NoticeByScore()
    {
        Play(IVSceneEnum.GAME_SCENE);
        int par = IVGolfCourseManager.Instance.CurrentHolePar;
        // The score is taken relative to par, so a score equal to par means double par. The sound
        // name is the notice with spaces turned into underscores, as in "Score_DOUBLE_PAR".
        foreach (var (score, notice, bg) in new[] { (-1, "BIRDIE", "bg_birdie"), (-4, "CONDOR", "bg_eagle"), (par, "DOUBLE PAR", "bg_over"), (-5, "BUG PLAY", "bg_eagle"), (0, "PAR", "bg_par") })
        {
            IVGameData.CurrentPlayer.score = score;
            IVGameEvent.RaiseEvent(IVGameEventEnum.HoleOut);
            Assert.Equal(notice, Text("ScoreText"));
            Assert.Equal("Score_" + notice.Replace(' ', '_'), LastSound());
            Assert.Equal(bg, GameObject.Find("ScoreBackground").GetComponent<Image>().sprite.name);
        }
        EngineHost.RunFor(3.1f);
        // The notice background is removed after about three seconds.
        Assert.Null(GameObject.Find("ScoreBackground"));
    }

    [Fact]
    public void RotationWrapsAndBlocksDuringShot()
    {
        var dev = Play(IVSceneEnum.DRIVINGRANGES_SCENE);
        // Sends a submit event straight to the named object, not the host's click command.
        void Click(string n) => ExecuteEvents.Execute(GameObject.Find(n), new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        Assert.Equal(200, GameObject.Find("RotateLeftButton").GetComponent<RectTransform>().sizeDelta.x);
        int rotated = 0;
        IVGameEvent.AddListener(IVGameEventEnum.TargetRotated, () => rotated++);
        Click("RotateLeftButton");
        // Rotating left from 0 wraps to 359.
        Assert.Equal(359, IVGameData.RotateDirection);
        EngineHost.PressKeys(KeyCode.RightArrow);
        EngineHost.Frame();
        // The right arrow brings it back to 0, and each rotation raised TargetRotated.
        Assert.Equal((0, 2), (IVGameData.RotateDirection, rotated));
        dev.Swing(65, 13, 0, 2000, 0);
        Click("RotateRightButton");
        // The rotation is blocked during a shot.
        Assert.Equal(0, IVGameData.RotateDirection);
    }

    [Fact]
    public void ScoreBoardTotalsAndRanks()
    {
        Play(IVSceneEnum.GAME_SCENE);
        var p = Scenes.Players;
        int[] totals = { 72, 72, 70, 75 };
        for (int i = 0; i < 4; i++) p[i].totalScore = totals[i];
        var board = Object.FindAnyObjectByType<IVScoreBoard>(FindObjectsInactive.Include);
        board.gameObject.SetActive(true);
        board.InitializeScoreBoard(3);
        var pars = IVGolfCourseManager.Instance.GetParInfoArray();
        Assert.Equal((pars.Take(9).Sum() + "", pars.Sum() + ""), (Text("ParOut"), Text("ParTotal")));
        // Players 1 and 2 tie at 72 behind player 3's 70, so both rank 2.
        Assert.Equal((p[1].nickname, "2", "2"), (Text("Player2Name"), Text("Player1Rank"), Text("Player2Rank")));
        // There is no third name row in this two-player game.
        Assert.Null(GameObject.Find("Player3Name"));
    }
}
