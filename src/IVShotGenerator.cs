using UnityEngine;

/// <summary>
/// The debug panel's shot source: sets the shot data and sends it down the current player's shot
/// path, as the device would.
/// </summary>
public class IVShotGenerator : MonoBehaviour
{
    /// <summary>
    /// True while no shot is in flight.
    /// </summary>
    public bool ShotReady => IVGameData.CurrentPlayer == null
                             || IVGameData.CurrentPlayer.ivShot == null
                             || !IVGameData.CurrentPlayer.ivShot.IsShooting;

    #region Public Methods
    public void SetShotData(float speed, float angle, float direction, float spinRate, float spinAxis)
    {
        IVGameData.ShotData.Speed = speed;
        IVGameData.ShotData.Angle = angle;
        IVGameData.ShotData.Direction = direction;
        IVGameData.ShotData.SpinRate = spinRate;
        IVGameData.ShotData.SpinAxis = spinAxis;
    }

    public void Shot()
    {
        if (IVGameData.CurrentPlayer == null || IVGameData.CurrentPlayer.ivShot == null)
        {
            Debug.Log("IVShotGenerator: no current player to shoot.");
            return;
        }
        IVGameData.CurrentPlayer.ivShot.Shot();
    }

    /// <summary>
    /// Random values, each within the range a shot can have, then the shot.
    /// </summary>
    public void RandomShot()
    {
        SetShotData(RandomValue(ShotDataEnum.Speed),
                    RandomValue(ShotDataEnum.Angle),
                    RandomValue(ShotDataEnum.Direction),
                    RandomValue(ShotDataEnum.SpinRate),
                    RandomValue(ShotDataEnum.SpinAxis));
        Shot();
    }
    #endregion

    #region Private Methods
    private static float RandomValue(ShotDataEnum shotDataEnum)
    {
        return Random.Range(IVShotData.GetMin(shotDataEnum), IVShotData.GetMax(shotDataEnum));
    }
    #endregion
}
