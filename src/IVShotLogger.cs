using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Writes shot logs to the database; the debug panel uses it to make test data.
/// </summary>
public class IVShotLogger : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private int _testShotCount = 30;
    #endregion

    #region Public Methods
    /// <summary>
    /// Writes a new session with random shots (random clubs, values within the valid ranges),
    /// and its per-club counts.
    /// </summary>
    public void MakeTestShotLogs()
    {
        var database = IVDatabaseManager.Instance;
        var clubs = (IVClubTypeEnum[])Enum.GetValues(typeof(IVClubTypeEnum));
        var shotCountByClub = new Dictionary<IVClubTypeEnum, int>();

        var session = new IVSession();
        database.Insert(session);

        for (int i = 0; i < _testShotCount; i++)
        {
            var club = clubs[UnityEngine.Random.Range(0, clubs.Length)];
            database.Insert(new IVShotLog
            {
                SessionID = session.SessionID,
                ClubType = club,
                Speed = RandomValue(ShotDataEnum.Speed),
                Angle = RandomValue(ShotDataEnum.Angle),
                Direction = RandomValue(ShotDataEnum.Direction),
                SpinRate = RandomValue(ShotDataEnum.SpinRate),
                SpinAxis = RandomValue(ShotDataEnum.SpinAxis),
            });

            shotCountByClub.TryGetValue(club, out int count);
            shotCountByClub[club] = count + 1;
        }

        session.ShotCountByClub = JsonConvert.SerializeObject(shotCountByClub);
        database.Update(session);
    }
    #endregion

    #region Private Methods
    private static float RandomValue(ShotDataEnum data)
    {
        return UnityEngine.Random.Range(IVShotData.GetMin(data), IVShotData.GetMax(data));
    }
    #endregion
}
