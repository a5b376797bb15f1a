// Tests of saving and resuming a round (IVGameSaveManager), through the host's builders.
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// The name goes into the JSON unescaped, so it must not contain quotes. The user gets 50
    /// credits and 7 points.
    /// </summary>
    internal static string UserJson(string name) =>
        "{\"uuid\":\"u-" + name + "\",\"username\":\"" + name + "\",\"profile\":{\"nickname\":\"" + name +
        "\",\"settings\":{}},\"wallets\":[{\"type\":\"Credit\",\"balance\":50},{\"type\":\"Point\",\"balance\":7}]}";

    static void EnterRound()
    {
        IVSceneController.CheckGameMode();
        IVSceneController.ChangeSceneTo(IVSceneController.CurrentScene);
        EngineHost.RunFor(20);
    }

    [Fact]
    public void HoleChangeSavesAndContinueResumesThatHole()
    {
        TestHost.Start("Intro", 30);
        IVUserManager.Instance.Login(UserJson("alice"));
        VELSALIO.Web.Api.PayForTests = true;
        IVGameSettingManager.GM_NumOfPlayer = GM_NumOfPlayerOption.Two;
        IVGameSettingManager.GM_WindStrength = GM_WindStrengthOption.Strong;
        IVGameSettingManager.GM_Course = IVGameSettingManager.GM_Front9Hole = IVGameSettingManager.GM_Back9Hole = 2; // a 3D course
        EnterRound();
        // Renamed after the round begins, so only the save can carry "Bea" back.
        Scenes.Players[1].nickname = "Bea";
        // The true argument finds the debugger even while it is inactive.
        Object.FindObjectOfType<IVDebugger>(true).Next();
        EngineHost.RunFor(10);
        // The hole change saved exactly once.
        Assert.Single(TestHost.Log, l => l == "Game Saved.");
        Assert.Equal(1, IVGolfCourseManager.Instance.HoleNum);
        // Remembers which player shot, so that player's stopped ball can be compared after the
        // resume.
        var shooter = System.Array.IndexOf(Scenes.Players, IVGameData.CurrentPlayer);
        SQGConnector.Instance.Swing(60, 13, 0, 2000, 0);
        EngineHost.RunFor(15);
        IVGameSaveManager.Instance.Save(); // again, with a ball off the tee
        var ball = Scenes.Players[shooter].stopBallPos;
        float wind = IVGameData.WindSpeed;
        var cup = IVGameData.HolecupPosition;
        // Kept so that the second start reads the same save files.
        string folder = Application.persistentDataPath;

        TestHost.Start("Intro", 30);
        // Set before login, since the save check looks in this folder.
        EngineHost.PersistentDataPath = folder;
        IVUserManager.Instance.Login(UserJson("alice"));
        var save = IVGameSaveManager.Instance;
        save.CheckSavedData();
        Assert.True(IVGameSaveManager.HasSavedData);
        Assert.Equal(1, save.loadedHoleNum);
        Assert.Equal("Bea", save.loadedPlayer[1].nickname);
        // Makes the next scene entry resume the save instead of starting fresh.
        IVGameSaveManager.IsLoad = true;
        EnterRound();
        // Course 2 resumes in the 3D scene.
        Assert.Equal(IVSceneEnum.GAME3D_SCENE, IVSceneController.CurrentScene);
        Assert.Equal(1, IVGolfCourseManager.Instance.HoleNum);
        Assert.Equal(GM_NumOfPlayerOption.Two, IVGameSettingManager.GM_NumOfPlayer);
        Assert.Equal("Bea", Scenes.Players[1].nickname);
        Assert.Equal(ball, Scenes.Players[shooter].stopBallPos);
        Assert.Equal(wind, IVGameData.WindSpeed);
        Assert.Equal(cup, IVGameData.HolecupPosition);
        var green = Object.FindObjectOfType<IVHoleAsset3DController>().Course.Course.transform.Find("hole02_green");
        Assert.Equal((Vector4)cup, Round3DTests.Prop(green, "_HolecupPosition")); // carved where it was, every digit
        // The resume clears IsLoad and the saved-game flag, and does not write a new save.
        Assert.False(IVGameSaveManager.IsLoad);
        Assert.Equal(0, PlayerPrefs.GetInt("SavedGameData"));
        Assert.DoesNotContain(TestHost.Log, l => l == "Game Saved.");
    }

    [Fact]
    public void SaveCountsOnlyForSameSignedInUser()
    {
        TestHost.Start("Intro", 30);
        var users = IVUserManager.Instance;
        var save = IVGameSaveManager.Instance;
        users.Login(UserJson("alice"));
        // Saved by alice. Bob then sees no save, while a guest login and a logged-out state both
        // see it.
        save.Save();
        users.Login(UserJson("bob"));
        save.CheckSavedData();
        Assert.False(IVGameSaveManager.HasSavedData);
        users.GuestLogin();
        save.CheckSavedData();
        Assert.True(IVGameSaveManager.HasSavedData);
        users.LogOut();
        save.CheckSavedData();
        Assert.True(IVGameSaveManager.HasSavedData);
    }
}
