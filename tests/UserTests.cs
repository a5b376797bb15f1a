// Tests of the user account, wallets and activity log (IVUserManager, IVUserActivityManager).
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VELSALIO.Web;
using Xunit;

public class UserTests
{
    /// <summary>
    /// The login payload has a profile with settings and two wallets, Credit 50 and Point 7, and no
    /// rank, so Rank shows "-".
    /// </summary>
    const string Json = "{\"uuid\":\"u-1\",\"username\":\"alice\",\"profile\":{\"nickname\":\"Ali\",\"handed\":1,\"level\":2," +
        "\"settings\":{\"GreenSpeed\":\"Fast\"}},\"wallets\":[{\"type\":\"Credit\",\"balance\":50},{\"type\":\"Point\",\"balance\":7}]}";

    [Fact]
    public void LoginGivesProfileAndBalancesAndChangesSendProfile()
    {
        TestHost.Start("Intro", 30);
        var users = IVUserManager.Instance;
        users.Login(Json);
        Assert.Equal("Ali", users.Nickname);
        Assert.Equal(2, users.Level);
        // Settings in the profile are applied to the game settings on login.
        Assert.Equal(GreenSpeedOption.Fast, IVGameSettingManager.GreenSpeed);
        Assert.Equal((50, 7, "-"), (users.CreditBalance, users.PointBalance, users.Rank));
        // The nickname is also copied into the crash reporter's private metadata, read here
        // through reflection.
        Assert.Equal("Ali", TestHost.Private<System.Collections.Generic.Dictionary<IVCrashReporter.MetaDataKey, string>>(
            typeof(IVCrashReporter), "_metaData")[IVCrashReporter.MetaDataKey.Nickname]);
        int notified = 0;
        IVUserManager.AddListener(() => notified++);
        // A nickname change notifies listeners once and sends the profile to the server.
        users.Nickname = "Carl";
        Assert.Equal(1, notified);
        Assert.Equal("Carl", Api.UserSettingUpdates.Last().profile.nickname);
        // A negative credit balance is clamped to 0.
        users.CreditBalance = -5;
        Assert.Equal(0, users.CreditBalance);
        users.EarnPoint("test", 10);
        Assert.Equal(17, users.PointBalance);
        // With the server answering 520, EarnPoint leaves the balance at 17 (7 plus the earlier
        // 10).
        Api.EarnPointStatusForTests = 520; // a server error
        users.EarnPoint("test", 10);
        Assert.Equal(17, users.PointBalance);
        Assert.Equal("u-1", (string)JObject.Parse(users.ToJson())["uuid"]);
        // Neither logging out nor a later EarnPoint while logged out sends a profile update;
        // logging out resets points to 0 and the nickname to "Player".
        int sent = Api.UserSettingUpdates.Count;
        users.LogOut();
        Assert.False(users.IsLogin);
        Assert.Equal((0, "Player"), (users.PointBalance, users.Nickname));
        users.EarnPoint("test", 10);
        Assert.Equal(sent, Api.UserSettingUpdates.Count);
        Assert.Contains(TestHost.Log, l => l.Contains("EarnPoint Fail"));
    }

    [Fact]
    public void GuestProfilePersists()
    {
        TestHost.Start("Intro", 30);
        IVGameSettingManager.GreenSpeed = GreenSpeedOption.Fast;
        IVUserManager.Instance.GuestLogin();
        Assert.True(IVUserManager.Instance.IsGuest);
        // A guest login replaces the Fast green speed set before it.
        Assert.NotEqual(GreenSpeedOption.Fast, IVGameSettingManager.GreenSpeed);
        IVUserManager.Instance.Nickname = "Bob";
        Assert.Empty(Api.UserSettingUpdates);
        string folder = Application.persistentDataPath;
        TestHost.Start("Intro", 1);
        // The restart made a new data folder; pointing back at the old one lets PlayerPrefs read
        // the guest profile saved during the first run.
        EngineHost.PersistentDataPath = folder;
        Assert.Equal("Bob", (string)JObject.Parse(PlayerPrefs.GetString("Player_Guest"))["nickname"]);
    }

    [Fact]
    public void ActivityUploadsOnlyForSignedInUser()
    {
        TestHost.Start("Intro", 30);
        IVUserManager.Instance.GuestLogin();
        SQGConnector.Instance.Connect();
        IVSceneController.ChangeSceneTo(IVSceneEnum.DRIVINGRANGES_SCENE);
        EngineHost.RunFor(20);
        // A guest's connection and scene change upload no activity.
        Assert.Empty(Api.UploadedActivities);
        IVUserManager.Instance.Login(Json);
        // Reconnecting after login produces the "Device Connect" entry, and the scene change
        // produces the "Scene Change" entry that the four calls below follow.
        SQGConnector.Instance.Disconnect();
        SQGConnector.Instance.Connect();
        IVSceneController.ChangeSceneTo(IVSceneEnum.PUTTINGPRACTICE_SCENE);
        EngineHost.RunFor(20);
        var log = IVUserActivityManager.Instance;
        log.LogCouponResisterFail("E1");
        log.LogCreditChanged(50, 49, "test");
        log.LogGameEnd(1, 2, 3, 4, 5);
        log.LogDownloadImages(new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>());
        var names = Api.UploadedActivities.Select(a => a.activity.activity).ToArray();
        Assert.Equal(new[] { "Device Connect", "Scene Change", "Fail to Resister Coupon", "Credit Changed", "Game End", "Image Download" }, names);
        Assert.All(Api.UploadedActivities, a => Assert.Equal("u-1", a.uuid));
        Assert.Equal("PUTTINGPRACTICE_SCENE", Api.UploadedActivities[1].activity.message["to"]);
        // Of the two calls after logout, exactly one adds an upload, bringing the count from 6 to
        // 7.
        IVUserManager.Instance.LogOut();
        log.LogLogInOut(false);
        log.LogCouponResisterFail("E1");
        Assert.Equal(7, Api.UploadedActivities.Count);
    }
}
