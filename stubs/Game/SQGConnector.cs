// Stand-in for the launch-monitor device connector (the device and its Bluetooth link are not
// rebuilt); written from the callers. Not connected until told: the host drives it the way the
// device would, e.g. `call SQGConnector.Connect`, `call SQGConnector.SetBallStatus BallReady 0 0 0`,
// `call SQGConnector.Swing 65 13 0 2000 0`, `call SQGConnector.Disconnect`.
using UnityEngine;

public class SQGConnector : SingletonMonoBehaviour<SQGConnector>
{
    public const string DEFAULT_SERIALNUMBER = "SIM-000001";
    private const string DEVICE_VERSION = "1.0.0";
    /// <summary>Game seconds the device takes to charge for a shot, after connecting or a swing.</summary>
    public const float CHARGE_SECONDS = 1f;
    private float _chargeLeft;

    /// <summary>What the connected device reported; empty while none is connected.</summary>
    public static string CONNECTED_DEVICE_SERIALNUMBER { get; private set; } = "";
    public static string CONNECTED_DEVICE_MMI_VERSION { get; private set; } = "";
    public static string CONNECTED_DEVICE_LM_VERSION { get; private set; } = "";
    public static string CONNECTED_DEVICE_OS_VERSION { get; private set; } = "";

    public bool IsBLEConnected { get; private set; }
    /// <summary>The connected device is charged and ready for a shot.</summary>
    public bool IsCapacityCharged { get; private set; }

    protected override void OnAwake()
    {
        base.OnAwake();
        // A new connector starts with no device, whatever an earlier one had.
        SetDevice("", "");
    }

    /// <summary>The device connects: its serial and versions are set, then DeviceConnected is raised.
    /// Connecting while connected is a reconnection (DeviceDisconnected first).</summary>
    public void Connect(string serialNumber = DEFAULT_SERIALNUMBER)
    {
        if (IsBLEConnected) Disconnect();
        SetDevice(serialNumber, DEVICE_VERSION);
        IsBLEConnected = true;
        StartCharging();
        Debug.Log($"[SQGConnector] connected {serialNumber}");
        IVGameEvent.RaiseEvent(IVGameEventEnum.DeviceConnected);
    }

    /// <summary>The device goes away: the fields are cleared, then DeviceDisconnected is raised.</summary>
    public void Disconnect()
    {
        if (!IsBLEConnected) return;
        SetDevice("", "");
        IsBLEConnected = false;
        IsCapacityCharged = false;
        Debug.Log("[SQGConnector] disconnected");
        IVGameEvent.RaiseEvent(IVGameEventEnum.DeviceDisconnected);
    }

    /// <summary>The device reports the ball's status and position (sensor coordinates).</summary>
    public void SetBallStatus(IVBallReadyStatus status, float x, float y, float z)
    {
        IVGameData.BallReadyData.Set(status, new Vector3(x, y, z));
    }

    /// <summary>The device measured a swing: the shot data is set and the current player's shot
    /// runs down the game's shot path. Ignored while a shot is still in flight.</summary>
    public void Swing(float speed, float angle, float direction, float spinRate, float spinAxis)
    {
        var player = IVGameData.CurrentPlayer;
        if (player == null || player.ivShot == null)
        {
            Debug.Log("[SQGConnector] swing ignored: no current player with a ball");
            return;
        }
        if (player.ivShot.IsShooting)
        {
            Debug.Log("[SQGConnector] swing ignored: a shot is in flight");
            return;
        }

        IVGameData.ShotData.Speed = speed;
        IVGameData.ShotData.Angle = angle;
        IVGameData.ShotData.Direction = direction;
        IVGameData.ShotData.SpinRate = spinRate;
        IVGameData.ShotData.SpinAxis = spinAxis;
        if (IsBLEConnected) StartCharging();
        player.ivShot.Shot();
    }

    private void StartCharging()
    {
        IsCapacityCharged = false;
        _chargeLeft = CHARGE_SECONDS;
    }

    private void Update()
    {
        if (!IsBLEConnected || IsCapacityCharged) return;
        _chargeLeft -= Time.deltaTime;
        if (_chargeLeft <= 0) IsCapacityCharged = true;
    }

    private static void SetDevice(string serialNumber, string version)
    {
        CONNECTED_DEVICE_SERIALNUMBER = serialNumber;
        CONNECTED_DEVICE_MMI_VERSION = version;
        CONNECTED_DEVICE_LM_VERSION = version;
        CONNECTED_DEVICE_OS_VERSION = version;
    }
}
