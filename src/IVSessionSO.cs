/*
 * Holds one session's data: its per-club shot counts parsed from a JSON string, and its shot logs
 * queried from the database on a worker thread and grouped by club type. SetSession picks the
 * session and clears LoadDone; LoadShotLogsCoroutine must run afterwards to fill the logs and set
 * LoadDone. Copy shares references with another asset rather than cloning them, and Reset empties
 * everything, listeners included.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Seeion", menuName = "ScriptableObject/Session")]
public class IVSessionSO : ScriptableObject
{
    public IVSession Session { get; private set; }
    public Dictionary<IVClubTypeEnum, int> ShotCountByClub { get; private set; }
    public List<IVShotLog> ShotLogs { get; private set; }
    public Dictionary<IVClubTypeEnum, List<IVShotLog>> ShotLogDictionary = new Dictionary<IVClubTypeEnum, List<IVShotLog>>();
    public UnityEvent OnSessionChanged = new UnityEvent();
    public IVShotLog SelectedShotLog { get; set; }
    public bool LoadDone { get; private set; }

    public void SetSession(IVSession session)
    {
        Session = session;

        // A null or empty string gives an empty count table instead of a parse.
        if (string.IsNullOrEmpty(Session.ShotCountByClub))
        {
            ShotCountByClub = new Dictionary<IVClubTypeEnum, int>();
        }
        else
        {
            ShotCountByClub = JsonConvert.DeserializeObject<Dictionary<IVClubTypeEnum, int>>(Session.ShotCountByClub);
        }

        LoadDone = false;
    }

    public void Copy(IVSessionSO other)
    {
        Session = other.Session;
        ShotLogs = other.ShotLogs;
        // The same dictionary and list instances are assigned, so later changes through either
        // asset show in both; OnSessionChanged listeners are not copied.
        ShotLogDictionary = other.ShotLogDictionary;
        ShotCountByClub = other.ShotCountByClub;
        LoadDone = other.LoadDone;
        SelectedShotLog = other.SelectedShotLog;
    }

    public void Reset()
    {
        Session = null;
        ShotLogs = null;
        ShotCountByClub = null;
        ShotLogDictionary.Clear();
        // Every OnSessionChanged listener is dropped too, so subscribers must add themselves again
        // after a reset.
        OnSessionChanged.RemoveAllListeners();
        LoadDone = false;
        SelectedShotLog = null;
    }

    public IEnumerator LoadShotLogsCoroutine()
    {
        LoadDone = false;
        ShotLogs = null;
        ShotLogDictionary.Clear();
        // The worker thread writes ShotLogs, the dictionary and LoadDone, so callers read them
        // only after the coroutine finishes; any exception leaves LoadDone false and the logs
        // possibly partly filled.
        var task = Task.Run(() =>
        {
            var sql = $"SELECT * FROM IVShotLog Log Where Log.SessionID == {Session.SessionID}";
            
            try
            {
                ShotLogs = IVDatabaseManager.Instance.Query<IVShotLog>(sql);

                for (int i = 0; i < ShotLogs.Count; i++)
                {
                    if (!ShotLogDictionary.ContainsKey(ShotLogs[i].ClubType))
                    {
                        ShotLogDictionary.Add(ShotLogs[i].ClubType, new List<IVShotLog>());
                    }
                    ShotLogDictionary[ShotLogs[i].ClubType].Add(ShotLogs[i]);
                }

                LoadDone = true;
            }
            catch
            {

            }
        });
        // Unity waits only a frame on a yielded task, so this checks each frame until the worker
        // ends.
        while (!task.IsCompleted)
            yield return task;
        yield return null;
    }
}
