/*
 * Saves a round in progress to PlayerPrefs and restores it. Save writes each player asset as JSON,
 * the game settings, the hole number, wind, target and cup data, and the user name, then sets the
 * SavedGameData flag. Autosave is driven by events: LoadingSceneUnloaded starts listening for
 * ChangeHole, and each ChangeHole adds a one-shot InitializedScene listener that saves unless
 * IsLoad is true. GameEnd stops this and clears the flag, while ExitGame only stops it.
 * CheckSavedData decides whether a usable save exists and reads the players into separate copies,
 * which LoadPlayerInfo later copies onto the live assets.
 */
using UnityEngine;
using UnityEngine.Events;

public class IVGameSaveManager : SingletonMonoBehaviour<IVGameSaveManager>
{
    /// <summary>
    /// Only CheckSavedData assigns this.
    /// </summary>
    public static bool HasSavedData { get; set; }
    /// <summary>
    /// This class never sets IsLoad to true. While it is true, OnInitializedScene skips saving, and
    /// LoadDone clears it.
    /// </summary>
    public static bool IsLoad { get; set; }
    /// <summary>
    /// Save keys use the array index, so reordering this array changes which saved slot each asset
    /// receives.
    /// </summary>
    [SerializeField] IVPlayerInfoSO[] _playerInfos;

    /// <summary>
    /// Separate instances, so reading a save leaves _playerInfos unchanged until LoadPlayerInfo
    /// copies over.
    /// </summary>
    public IVPlayerInfoSO[] loadedPlayer;

    /// <summary>
    /// The raw saved value, without the decrement that LoadHoleNum applies.
    /// </summary>
    public int loadedHoleNum;
    public GolfCourseInfo loadedCourse;

    protected override void OnAwake()
    {
        base.OnAwake();
        IVGameEvent.AddListener(IVGameEventEnum.GameEnd, OnGameEnd);
        IVGameEvent.AddListener(IVGameEventEnum.ExitGame, OnExitGame);
        IVGameEvent.AddListener(IVGameEventEnum.LoadingSceneUnloaded, OnSceneLoaded);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.GameEnd, OnGameEnd);
        IVGameEvent.RemoveListener(IVGameEventEnum.ExitGame, OnExitGame);
        IVGameEvent.RemoveListener(IVGameEventEnum.LoadingSceneUnloaded, OnSceneLoaded);
        // Also removed here because OnChangeHole may have added it with no InitializedScene fired
        // yet.
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
    }

    public void Save()
    {
        // save IVPlayerInfoSO.cs datas on playerPrefs
        for (int i = 0; i < _playerInfos.Length; i++)
        {
            string json = _playerInfos[i].ToJson();
            // Keys are SavedPlayer0, SavedPlayer1 and so on, one per array slot.
            PlayerPrefs.SetString($"SavedPlayer{i}", json);
        }

        // save GameSettings
        PlayerPrefs.SetInt("SavedGM_NumOfPlayer", (int)IVGameSettingManager.GM_NumOfPlayer);
        PlayerPrefs.SetInt("SavedGM_AutoPutt", (int)IVGameSettingManager.GM_AutoPutt);
        PlayerPrefs.SetInt("SavedGM_Back9Hole", IVGameSettingManager.GM_Back9Hole);
        PlayerPrefs.SetInt("SavedGM_Front9Hole", IVGameSettingManager.GM_Front9Hole);
        PlayerPrefs.SetInt("SavedGM_WindStrength", (int)IVGameSettingManager.GM_WindStrength);
        PlayerPrefs.SetInt("SavedGM_PlayMode", (int)IVGameSettingManager.GM_PlayMode);
        PlayerPrefs.SetInt("SavedConcede", (int)IVGameSettingManager.Concede);
        PlayerPrefs.SetInt("SavedGreenSpeed", (int)IVGameSettingManager.GreenSpeed);
        PlayerPrefs.SetInt("SavedGM_Course", IVGameSettingManager.GM_Course);

        // save holeNum
        PlayerPrefs.SetInt("SavedHoleNum", IVGolfCourseManager.Instance.HoleNum);

        // save GameData
        PlayerPrefs.SetFloat("SavedWindDirection", IVGameData.WindDirection);
        PlayerPrefs.SetFloat("SavedWindSpeed", IVGameData.WindSpeed);
        PlayerPrefs.SetInt("SavedTargetDirection", IVGameData.TargetDirection);
        // The cup position is stored as text and read back by Extension.ParseVector3, so both must
        // agree on the Vector3 string format; "R" keeps every digit of each axis.
        PlayerPrefs.SetString("SavedHolecupPosition", IVGameData.HolecupPosition.ToString("R"));

        // save userName for saving data state
        PlayerPrefs.SetString("SaveUserName", IVUserManager.Instance.UserName);

        // saved flag
        PlayerPrefs.SetInt("SavedGameData", 1);

        Debug.Log("Game Saved.");
    }

    public void LoadHoleNum()
    {
        // Sets one less than the saved value. For example, a save made on hole 5 sets HoleNum to
        // 4.
        IVGolfCourseManager.Instance.HoleNum
            = PlayerPrefs.GetInt("SavedHoleNum") - 1;
    }

    public void LoadGameSetting()
    {
        // A missing key reads as 0, which is cast to the enum value 0.
        IVGameSettingManager.GM_NumOfPlayer = (GM_NumOfPlayerOption)PlayerPrefs.GetInt("SavedGM_NumOfPlayer");
        IVGameSettingManager.GM_AutoPutt = (OnOffOption)PlayerPrefs.GetInt("SavedGM_AutoPutt");
        IVGameSettingManager.GM_Back9Hole = PlayerPrefs.GetInt("SavedGM_Back9Hole");
        IVGameSettingManager.GM_Front9Hole = PlayerPrefs.GetInt("SavedGM_Front9Hole");
        IVGameSettingManager.GM_WindStrength = (GM_WindStrengthOption)PlayerPrefs.GetInt("SavedGM_WindStrength");
        IVGameSettingManager.GM_Course = PlayerPrefs.GetInt("SavedGM_Course");
        IVGameSettingManager.GM_PlayMode = (GM_PlayModeOption)PlayerPrefs.GetInt("SavedGM_PlayMode");
        IVGameSettingManager.GreenSpeed = (GreenSpeedOption)PlayerPrefs.GetInt("SavedGreenSpeed");
        IVGameSettingManager.Concede = (ConcedeOption)PlayerPrefs.GetInt("SavedConcede");
    }
    public void PreLoadPlayerInfo()
    {
        // Sized from _playerInfos so that LoadPlayerInfo can index both arrays alike.
        loadedPlayer = new IVPlayerInfoSO[_playerInfos.Length];
        for (int i = 0; i < _playerInfos.Length; i++)
        {
            IVPlayerInfoSO copyPlayer = ScriptableObject.CreateInstance<IVPlayerInfoSO>();
            string json = PlayerPrefs.GetString($"SavedPlayer{i}");
            copyPlayer.FromJson(json);

            loadedPlayer[i] = copyPlayer;
        }
    }
    public void LoadPlayerInfo()
    {
        for (int i = 0; i < _playerInfos.Length; i++)
        {
            // Needs loadedPlayer filled by PreLoadPlayerInfo with at least as many entries as
            // _playerInfos.
            _playerInfos[i].Copy(loadedPlayer[i]);
        }
    }

    public void LoadGameData()
    {
        IVGameData.WindDirection = PlayerPrefs.GetFloat("SavedWindDirection");
        IVGameData.WindSpeed = PlayerPrefs.GetFloat("SavedWindSpeed");
        IVGameData.TargetDirection = PlayerPrefs.GetInt("SavedTargetDirection");
        IVGameData.HolecupPosition = Extension.ParseVector3(PlayerPrefs.GetString("SavedHolecupPosition"));
    }

    public void LoadDone()
    {
        IsLoad = false;
        // Clears only the stored flag. HasSavedData keeps its value until CheckSavedData runs
        // again.
        PlayerPrefs.SetInt("SavedGameData", 0);
    }

    public void CheckSavedData()
    {
        // The default of 0 means that a missing key counts as no save.
        HasSavedData = PlayerPrefs.GetInt("SavedGameData", 0) == 1;

        // Only a logged-in non-guest user is matched against the saved user name. Otherwise any
        // save is accepted.
        if (IVUserManager.Instance.IsLogin
            && !IVUserManager.Instance.IsGuest 
            && HasSavedData)
        {
            HasSavedData = IVUserManager.Instance.UserName == PlayerPrefs.GetString("SaveUserName");
        }

        if (HasSavedData)
        {
            loadedHoleNum = PlayerPrefs.GetInt("SavedHoleNum");
            int courseID = PlayerPrefs.GetInt("SavedGM_Course");
            loadedCourse = IVGolfCourseManager.Instance.GetGCInfo(courseID);
            PreLoadPlayerInfo();
        }
    }

    private void OnGameEnd()
    {
        // Ending a game stops autosave and marks the save unusable. ExitGame below only stops
        // autosave, so the last save stays loadable.
        IVGameEvent.RemoveListener(IVGameEventEnum.ChangeHole, OnChangeHole);

        PlayerPrefs.SetInt("SavedGameData", 0);
    }

    private void OnExitGame()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.ChangeHole, OnChangeHole);
    }

    private void OnChangeHole()
    {
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
    }

    private void OnInitializedScene()
    {
        // Removed before saving, so each hole change triggers at most one save.
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
        if (!IsLoad)
        {
            Save();
        }
    }

    private void OnSceneLoaded()
    {
        IVGameEvent.AddListener(IVGameEventEnum.ChangeHole, OnChangeHole);
    }
}
