using UnityEngine;

/// <summary>
/// Test mode: on when PlayerPrefs "IVIsTestMode" is 1 (saved by the version text's unlock), or
/// after SetTestMode in this run. In test mode each loaded scene shows its debug panel.
/// </summary>
public class IVDebugManager : SingletonMonoBehaviour<IVDebugManager>
{
    #region Fields
    private const string TEST_MODE_KEY = "IVIsTestMode";

    private static IVDebugManager _current;
    private bool _testMode;

    public static bool TEST_MODE => PlayerPrefs.GetInt(TEST_MODE_KEY, 0) == 1 || (_current != null && _current._testMode);
    #endregion

    #region Unity Methods
    protected override void OnAwake()
    {
        base.OnAwake();
        _current = this;
        IVGameEvent.AddListener(IVGameEventEnum.SceneLoaded, OnSceneLoaded);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.SceneLoaded, OnSceneLoaded);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Turns test mode on for this run and shows the debug panel of the current scene.
    /// </summary>
    public void SetTestMode()
    {
        _testMode = true;
        ShowDebugPanel(true);
    }
    #endregion

    #region Private Methods
    private void OnSceneLoaded()
    {
        ShowDebugPanel(TEST_MODE);
    }

    private static void ShowDebugPanel(bool show)
    {
        var debugger = FindAnyObjectByType<IVDebugger>(FindObjectsInactive.Include);
        if (debugger != null && debugger.gameObject.activeSelf != show)
        {
            debugger.gameObject.SetActive(show);
        }
    }
    #endregion
}
