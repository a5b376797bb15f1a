// Tests of shot-log sessions: logs read back per session and grouped by club; error paths.
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShotLogTests
{
    /// <summary>
    /// Runs the load coroutine on a throwaway component, pumping up to 1000 frames with 2 ms
    /// sleeps. It checks only that the coroutine ended, not that it succeeded.
    /// </summary>
    static void Load(IVSessionSO so)
    {
        var runner = new GameObject("Runner").AddComponent<IVShotLogger>();
        runner.StartCoroutine(Wrap(so.LoadShotLogsCoroutine()));
        for (int i = 0; i < 1000 && !ended; i++) { EngineHost.Frame(); System.Threading.Thread.Sleep(2); } // the query runs on a worker thread
        Assert.True(ended);
    }

    static bool ended;
    /// <summary>
    /// Resets ended first; it becomes true only after the inner routine has finished.
    /// </summary>
    static IEnumerator Wrap(IEnumerator routine) { ended = false; yield return routine; ended = true; }

    [Fact]
    public void LogsComeBackForTheChosenSessionGroupedByClub()
    {
        TestHost.Start("Intro", 30);
        var logger = new GameObject("Logger").AddComponent<IVShotLogger>();
        logger.MakeTestShotLogs();
        // Two calls make two sessions.
        logger.MakeTestShotLogs();
        var sessions = IVDatabaseManager.Instance.Query<IVSession>("SELECT * FROM IVSession");
        Assert.Equal(2, sessions.Count);
        // As the records screen: through the asset the host hands it, the coroutine run by the host.
        Program.Run("call IVSessionSO.SetSession " + Newtonsoft.Json.JsonConvert.SerializeObject(sessions[1]));
        var so = Object.FindObjectOfType<IVSessionSO>();
        Assert.False(so.LoadDone);
        Program.Run("call IVSessionSO.LoadShotLogsCoroutine");
        Program.Run("wait 2");
        Assert.True(so.LoadDone);
        // The expected count is read from the logger's private field.
        Assert.Equal(TestHost.Private<int>(logger, "_testShotCount"), so.ShotLogs.Count);
        Assert.All(so.ShotLogs, l => Assert.Equal(sessions[1].SessionID, l.SessionID));
        // Both sides are ordered by club, so the per-club counts must match the group sizes
        // whatever order the dictionary uses.
        Assert.Equal(so.ShotCountByClub.OrderBy(p => p.Key), so.ShotLogDictionary.Select(p => new System.Collections.Generic.KeyValuePair<IVClubTypeEnum, int>(p.Key, p.Value.Count)).OrderBy(p => p.Key));
        Assert.All(so.ShotLogDictionary, p => Assert.All(p.Value, l => Assert.Equal(p.Key, l.ClubType)));
        var copy = ScriptableObject.CreateInstance<IVSessionSO>();
        copy.Copy(so);
        // Copy shares the same list instance instead of making a new one.
        Assert.Same(so.ShotLogs, copy.ShotLogs);
    }

    [Fact]
    public void EmptyCountsAndFailingQuery()
    {
        TestHost.Start("Intro", 30);
        var so = ScriptableObject.CreateInstance<IVSessionSO>();
        so.SetSession(new IVSession { SessionID = 1 });
        Assert.Empty(so.ShotCountByClub);
        // With the table dropped the load query fails, and LoadDone stays false.
        IVDatabaseManager.Instance.Query<IVSession>("DROP TABLE IVShotLog");
        Load(so);
        Assert.False(so.LoadDone);
        int heard = 0;
        so.OnSessionChanged.AddListener(() => heard++);
        so.Reset();
        so.OnSessionChanged.Invoke();
        // Reset removed the listener added before it, so the later Invoke reaches nobody.
        Assert.Equal(0, heard);
        Assert.Null(so.Session);
    }
}
