/*
 * Base for game scene managers. Awake restores saved settings and player info when a saved game is
 * being loaded, and subscribes to the OB and hazard events, whose handlers here are empty hooks
 * for subclasses. Start builds the course and restores the saved hole number. OnDestroy
 * unsubscribes and releases the game assets.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class IVGameSceneManager : IVSceneManager
{
    [SerializeField]
    protected IVPlayerController _playerController;
    [SerializeField]
    protected IVHoleAssetController _holeAssetController;

    protected int _prevRotateDirection;

    protected virtual void Awake()
    {
        if (IVGameSaveManager.IsLoad)
        {
            IVGameSaveManager.Instance.LoadGameSetting();
            IVGameSaveManager.Instance.LoadPlayerInfo();
        }

        IVGameEvent.AddListener(IVGameEventEnum.OB, OnOB);
        IVGameEvent.AddListener(IVGameEventEnum.Hazard, OnHazard);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        IVGameEvent.RemoveListener(IVGameEventEnum.OB, OnOB);
        IVGameEvent.RemoveListener(IVGameEventEnum.Hazard, OnHazard);

        IVAddressableManager.Instance?.ReleaseGameAsset();
    }

    protected override void Start()
    {
        // The course is built and the saved hole number restored before base.Start starts the
        // state machine, so the first state sees both.
        IVGolfCourseManager.Instance.InitGameCourse(IVGameSettingManager.GM_Front9Hole, IVGameSettingManager.GM_Back9Hole);

        if (IVGameSaveManager.IsLoad)
        {
            IVGameSaveManager.Instance.LoadHoleNum();
        }

        base.Start();
    }

    protected virtual void OnHazard()
    {

    }

    protected virtual void OnOB()
    {

    }
}
