using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Loads addressable assets by key, keeps the handles that are not released at once, and loads the
/// round's hole assets.
/// </summary>
public class IVAddressableManager : SingletonMonoBehaviour<IVAddressableManager>
{
    /// <summary>
    /// Keys every scene needs; the intro makes sure they can all be loaded before Main.
    /// </summary>
    public static readonly string[] COMMON_ASSET_KEYS =
    {
        "golf_course_info_datas",
        "club_infos",
        "tree_datas",
        "DrivingRange_ImageList",
        "Putting_ImageList",
        "nearpin3d",
    };

    /// <summary>
    /// Release actions of the handles kept per key, until ReleaseAsset(key).
    /// </summary>
    private readonly Dictionary<string, List<Action>> _keptHandles = new Dictionary<string, List<Action>>();
    /// <summary>
    /// Keys of the round's hole assets, released by ReleaseGameAsset.
    /// </summary>
    private readonly List<string> _gameAssetKeys = new List<string>();
    private GameObject _background;
    private string _backgroundKey;

    #region Public Static Methods
    /// <summary>
    /// Key of a 3D course's background, e.g. "ABC" gives "abc01_background".
    /// </summary>
    public static string Get3DBackgroundKey(string courseKey)
    {
        return $"{courseKey.ToLower()}01_background";
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Loads one asset and hands it to onLoaded. With autoRelease the handle is released right
    /// after, else it is kept until ReleaseAsset(key). A failed load opens the error popup with
    /// the retry callback, or only logs when there is none.
    /// </summary>
    public IEnumerator LoadAssetAsync<T>(string key, bool autoRelease, Action<T> onLoaded, IVRetryCallback retryCallback)
    {
        var handle = Addressables.LoadAssetAsync<T>(key);
        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            onLoaded?.Invoke(handle.Result);
            if (autoRelease)
            {
                Addressables.Release(handle);
            }
            else
            {
                KeepHandle(key, () => Addressables.Release(handle));
            }
        }
        else
        {
            var exception = handle.OperationException;
            if (handle.IsValid())
            {
                Addressables.Release(handle);
            }
            RaiseLoadError(key, exception, retryCallback);
        }
    }

    /// <summary>
    /// Releases every handle kept for the key.
    /// </summary>
    public void ReleaseAsset(string key)
    {
        if (_keptHandles.TryGetValue(key, out var releases))
        {
            _keptHandles.Remove(key);
            foreach (var release in releases)
            {
                release();
            }
        }
    }

    /// <summary>
    /// Releases the round's hole assets; the next round loads its background again.
    /// </summary>
    public void ReleaseGameAsset()
    {
        foreach (var key in _gameAssetKeys)
        {
            ReleaseAsset(key);
        }
        _gameAssetKeys.Clear();
        _background = null;
        _backgroundKey = null;
    }

    /// <summary>
    /// 2D: instantiates the current hole's assets (key: course key + CourseNum "00") under parent
    /// with their own names, after removing the previous hole's. A failed load asks to retry
    /// until it succeeds.
    /// </summary>
    public IEnumerator LoadHoleAssets(Transform parent, Action onLoaded)
    {
        var courseManager = IVGolfCourseManager.Instance;
        string key = GetHoleKey(courseManager.CurrentGCInfo.key, courseManager.CourseNum);

        ReleaseGameAsset();
        RemoveChildren(parent, false);

        IList<GameObject> assets = null;
        yield return StartCoroutine(LoadHoleKey(key, result => assets = result));

        foreach (var asset in assets)
        {
            InstantiateNamed(asset, parent);
        }
        onLoaded?.Invoke();
    }

    /// <summary>
    /// 3D: loads the course background once, then the current hole's assets, each instantiated
    /// with its own name and handed to onLoaded. The previous hole's objects are removed, except
    /// the background and the course, which the receiver replaces.
    /// </summary>
    public IEnumerator LoadHoleAssets3D(Transform parent, Action<GameObject> onLoaded)
    {
        var courseManager = IVGolfCourseManager.Instance;
        string courseKey = courseManager.CurrentGCInfo.key;
        string backgroundKey = Get3DBackgroundKey(courseKey);

        foreach (var key in _gameAssetKeys.ToArray())
        {
            if (key != _backgroundKey)
            {
                ReleaseAsset(key);
                _gameAssetKeys.Remove(key);
            }
        }
        RemoveChildren(parent, true);

        if (_background == null || _backgroundKey != backgroundKey)
        {
            GameObject background = null;
            while (background == null)
            {
                bool retry = false;
                yield return StartCoroutine(LoadAssetAsync<GameObject>(backgroundKey, false,
                    result => background = InstantiateNamed(result, parent),
                    new IVRetryCallback(() => retry = true, IVRetryCallback.QuitType.GoToMain)));
                if (background == null)
                {
                    yield return new WaitUntil(() => retry);
                }
            }
            _background = background;
            _backgroundKey = backgroundKey;
            _gameAssetKeys.Add(backgroundKey);
            onLoaded?.Invoke(background);
        }

        string holeKey = GetHoleKey(courseKey, courseManager.CourseNum);
        IList<GameObject> assets = null;
        yield return StartCoroutine(LoadHoleKey(holeKey, result => assets = result));

        foreach (var asset in assets)
        {
            onLoaded?.Invoke(InstantiateNamed(asset, parent));
        }
    }

    /// <summary>
    /// Loads the intro's common assets, writing the progress into the message text. On failure
    /// the error popup opens with the retry callback.
    /// </summary>
    public IEnumerator DownloadCommonAssets(TMP_Text messageText, Action<bool> onDone, IVRetryCallback retryCallback)
    {
        bool success = false;
        yield return StartCoroutine(DownloadAssets(COMMON_ASSET_KEYS, result => success = result, percent =>
        {
            if (messageText != null)
            {
                messageText.text = $"Downloading... {percent * 100:N0}%";
            }
        }));

        if (!success)
        {
            RaiseLoadError("common assets", null, retryCallback);
        }
        onDone?.Invoke(success);
    }

    /// <summary>
    /// Fetches each key's assets so they are at hand later; progress gets 0 to 1 as keys finish,
    /// onDone whether all of them could be fetched.
    /// </summary>
    public IEnumerator DownloadAssets(string[] keys, Action<bool> onDone, Action<float> progress)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            var handle = Addressables.LoadAssetsAsync<UnityEngine.Object>(keys[i], null);
            yield return handle;

            bool succeeded = handle.Status == AsyncOperationStatus.Succeeded;
            var exception = handle.OperationException;
            if (handle.IsValid())
            {
                Addressables.Release(handle);
            }
            if (!succeeded)
            {
                Debug.LogError($"Download failed: {keys[i]}\n{exception}");
                onDone?.Invoke(false);
                yield break;
            }
            progress?.Invoke((i + 1f) / keys.Length);
        }
        onDone?.Invoke(true);
    }
    #endregion

    #region Private Methods
    private static string GetHoleKey(string courseKey, int courseNum)
    {
        return $"{courseKey.ToLower()}{courseNum:00}";
    }

    /// <summary>
    /// Loads the hole's asset list, asking to retry after each failure; the handle stays kept as a
    /// game asset.
    /// </summary>
    private IEnumerator LoadHoleKey(string key, Action<IList<GameObject>> onLoaded)
    {
        while (true)
        {
            var handle = Addressables.LoadAssetsAsync<GameObject>(key, null);
            yield return handle;

            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                KeepHandle(key, () => Addressables.Release(handle));
                _gameAssetKeys.Add(key);
                onLoaded(handle.Result);
                yield break;
            }

            var exception = handle.OperationException;
            if (handle.IsValid())
            {
                Addressables.Release(handle);
            }
            bool retry = false;
            RaiseLoadError(key, exception, new IVRetryCallback(() => retry = true, IVRetryCallback.QuitType.GoToMain));
            yield return new WaitUntil(() => retry);
        }
    }

    private void KeepHandle(string key, Action release)
    {
        if (!_keptHandles.TryGetValue(key, out var releases))
        {
            releases = new List<Action>();
            _keptHandles.Add(key, releases);
        }
        releases.Add(release);
    }

    private static void RaiseLoadError(string key, Exception exception, IVRetryCallback retryCallback)
    {
        if (retryCallback == null)
        {
            Debug.LogError($"Asset load failed: {key}\n{exception}");
            return;
        }
        IVErrorManager.Instance.RaiseError(new IVException(default, IVErrorWork.LoadAsset, exception), retryCallback);
    }

    private static GameObject InstantiateNamed(GameObject asset, Transform parent)
    {
        var go = Instantiate(asset, parent);
        go.name = asset.name;
        return go;
    }

    /// <summary>
    /// Hides and destroys the parent's children, so they are gone this frame although Destroy runs
    /// later. With keep3D the background and the course stay.
    /// </summary>
    private static void RemoveChildren(Transform parent, bool keep3D)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            var child = parent.GetChild(i).gameObject;
            if (keep3D && (child.GetComponent<IVGame3DBackground>() != null || child.GetComponent<IVGame3DCourse>() != null))
            {
                continue;
            }
            child.SetActive(false);
            Destroy(child);
        }
    }
    #endregion
}
