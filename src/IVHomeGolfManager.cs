/// <summary>
/// The launch monitor's state as the device connector reports it.
/// </summary>
public class IVHomeGolfManager : SingletonMonoBehaviour<IVHomeGolfManager>
{
    #region Types
    public enum HomeGolfStatus
    {
        Disconnected,
        Charging,
        Ready,
    }
    #endregion

    #region Properties
    /// <summary>
    /// Disconnected, connected and charging for a shot, or connected and charged.
    /// </summary>
    public HomeGolfStatus HG_Status
    {
        get
        {
            var connector = SQGConnector.Instance;
            if (connector == null || !connector.IsBLEConnected)
                return HomeGolfStatus.Disconnected;

            return connector.IsCapacityCharged ? HomeGolfStatus.Ready : HomeGolfStatus.Charging;
        }
    }

    /// <summary>
    /// True while a connected device is charged and ready for a shot.
    /// </summary>
    public bool IsCapacityCharge => HG_Status == HomeGolfStatus.Ready;
    #endregion
}
