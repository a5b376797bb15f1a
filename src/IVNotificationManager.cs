using System.Collections;
using UnityEngine;

/// <summary>
/// Requests the notices shown to users. The answer is local (the "notice" data file, a JSON list
/// of notice texts); no remote host is asked.
/// </summary>
public class IVNotificationManager : SingletonMonoBehaviour<IVNotificationManager>
{
    #region Fields
    private const string NOTICE_KEY = "notice";

    /// <summary>
    /// True once the notice request has been answered, with notices or with an error.
    /// </summary>
    public bool requestFinished { get; private set; }
    #endregion

    #region Unity Methods
    protected override void OnAwake()
    {
        base.OnAwake();
        StartCoroutine(RequestNotices());
    }
    #endregion

    #region Private Methods
    private IEnumerator RequestNotices()
    {
        requestFinished = false;

        // A failed request opens the error popup (retry restarts the intro) and still counts as
        // answered, so start-up does not hang on notices.
        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<TextAsset>(NOTICE_KEY, true, null,
            new IVRetryCallback(() => IVSceneController.Instance.Restart(), IVRetryCallback.QuitType.Quit)));

        requestFinished = true;
    }
    #endregion
}
