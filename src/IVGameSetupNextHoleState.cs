/*
 * Sets up a hole in a single pass: it draws a random wind, restores saved game data when loading,
 * raises SetHole and moves to the next-player state.
 */
using System.Collections;
using UnityEngine;

public class IVGameSetupNextHoleState : IVSceneState
{
    [SerializeField]
    protected IVSceneState _nextPalyerState;
    [SerializeField]
    protected IVSceneState _gameEndState;

    public override IEnumerator HandleCoroutine()
    {
        SetupWindParameter();
      
        if (IVGameSaveManager.IsLoad)
        {
            IVGameSaveManager.Instance.LoadGameData();
            IVGameSaveManager.Instance.LoadPlayerInfo();
            IVGameSaveManager.Instance.LoadDone();
        }

        IVGameEvent.RaiseEvent(IVGameEventEnum.SetHole);

        _stateMachine.TransitionTo(_nextPalyerState);
        yield break;
    }

    /// <summary>
    /// The wind direction is uniform over 0 to 360 degrees, and the speed comes from the strength's
    /// range. For example, Medium gives a value from 2 to 5. None sets 0 and returns before the
    /// draw, and an unlisted strength keeps the 1 to 3 default.
    /// </summary>
    protected void SetupWindParameter()
    {
        (float min, float max) windSpeedRange = (1, 3);

        IVGameData.WindDirection = Random.Range(0f, 360f);

        switch (IVGameSettingManager.GM_WindStrength)
        {
            case GM_WindStrengthOption.None:
                IVGameData.WindSpeed = 0;
                return;
            case GM_WindStrengthOption.Light:
                windSpeedRange = (1, 3);
                break;
            case GM_WindStrengthOption.Medium:
                windSpeedRange = (2, 5);
                break;
            case GM_WindStrengthOption.Strong:
                windSpeedRange = (4, 8);
                break;
        }

        IVGameData.WindSpeed = Random.Range(windSpeedRange.min, windSpeedRange.max);
    }
}
