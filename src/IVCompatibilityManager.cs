using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Checks that this app version is still supported. The answer is local (the "compatibility" data
/// file with the minimum app version); no remote host is asked.
/// </summary>
public class IVCompatibilityManager : MonoBehaviour
{
    #region Fields
    private const string COMPATIBILITY_KEY = "compatibility";

    private class CompatibilityAnswer
    {
        public string MinimumAppVersion;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Ends when the app version is at least the minimum. An older version opens the error popup
    /// (retry restarts the intro, quit quits) and never ends, so start-up goes no further.
    /// </summary>
    public IEnumerator CheckCompatibility()
    {
        CompatibilityAnswer answer = null;
        var retryCallback = new IVRetryCallback(() => IVSceneController.Instance.Restart(), IVRetryCallback.QuitType.Quit);

        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<TextAsset>(COMPATIBILITY_KEY, true, asset =>
        {
            answer = JsonConvert.DeserializeObject<CompatibilityAnswer>(asset.text);
        }, retryCallback));

        if (answer == null || string.IsNullOrEmpty(answer.MinimumAppVersion))
            yield break;

        var appVersion = new Version(Application.version);
        var minimumVersion = new Version(answer.MinimumAppVersion);
        if (appVersion >= minimumVersion)
            yield break;

        IVErrorManager.Instance.RaiseError(new IVException(default, IVErrorWork.Compatibility,
            new Exception($"App version {appVersion} is older than the minimum {minimumVersion}.")), retryCallback);

        while (true)
        {
            yield return null;
        }
    }
    #endregion
}
