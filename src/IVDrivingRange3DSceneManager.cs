/*
 * Sets the range's fixed target position and prepares the player with the shot camera, with level
 * bonus and shot penalty switched off.
 */
using UnityEngine;

public class IVDrivingRange3DSceneManager : IVSceneManager
{
    [SerializeField, Space] private IVPlayerInfoSO _player;

    protected virtual void Awake()
    {
        IVGameData.TargetPosition = new Vector3(0f, 130.000f, 370.000f);

        _player.Init(_shotCam);

        _player.ivShot.useLevelBonus = false;
        _player.ivShot.useShotPanelty = false;
    }
}
