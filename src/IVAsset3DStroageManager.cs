using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Keeps a log of the 3D courses stored on the device (when each was last stored and how much mesh
/// data it holds) and drops the oldest other courses past the storage limit.
/// </summary>
public class IVAsset3DStroageManager : SingletonMonoBehaviour<IVAsset3DStroageManager>
{
    [Serializable]
    private class AssetLog
    {
        public int id;
        public string key;
        public long storedTicks;
        public long size;
    }

    private const string LOG_PREFS_KEY = "Asset3DStorageLog";
    /// <summary>
    /// Stored 3D data kept before older courses are dropped: 2 GB.
    /// </summary>
    public const long STORAGE_LIMIT = 2L * 1024 * 1024 * 1024;

    private List<AssetLog> _logs;

    /// <summary>
    /// Bytes of all stored 3D courses, as last measured.
    /// </summary>
    public long TotalSize { get; private set; }

    #region MonoBehaviour
    protected override void OnAwake()
    {
        LoadLogs();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sums the stored courses' sizes from the log.
    /// </summary>
    public IEnumerator CheckAsset3DSize(Action onDone)
    {
        UpdateTotalSize();
        yield return null;
        Debug.Log($"Stored 3D assets: {_logs.Count} courses, {TotalSize / 1048576f:N1}MB");
        onDone?.Invoke();
    }

    /// <summary>
    /// Measures one stored course: the mesh data of its holes and background.
    /// </summary>
    public IEnumerator CheckAsset3DSize(GolfCourseInfo gcInfo)
    {
        long size = 0;
        foreach (var key in GetAssetKeys(gcInfo))
        {
            var handle = Addressables.LoadAssetsAsync<GameObject>(key, null);
            yield return handle;
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                foreach (var go in handle.Result)
                {
                    size += MeasureMeshData(go);
                }
            }
            if (handle.IsValid())
            {
                Addressables.Release(handle);
            }
        }

        var log = _logs.Find(l => l.key == gcInfo.key);
        if (log != null)
        {
            log.size = size;
            SaveLogs();
        }
        UpdateTotalSize();
    }

    /// <summary>
    /// Drops the oldest stored courses other than this one while the total is over the limit.
    /// </summary>
    public IEnumerator TrimAsset(GolfCourseInfo gcInfo)
    {
        UpdateTotalSize();
        while (TotalSize > STORAGE_LIMIT)
        {
            AssetLog oldest = null;
            foreach (var log in _logs)
            {
                if (log.key != gcInfo.key && (oldest == null || log.storedTicks < oldest.storedTicks))
                {
                    oldest = log;
                }
            }
            if (oldest == null)
            {
                break;
            }

            _logs.Remove(oldest);
            Debug.Log($"Trimmed 3D course {oldest.key} ({oldest.size / 1048576f:N1}MB)");
            UpdateTotalSize();
            yield return null;
        }
        SaveLogs();
    }

    /// <summary>
    /// Records the course as stored now.
    /// </summary>
    public void AddAssetLog(GolfCourseInfo gcInfo)
    {
        var log = _logs.Find(l => l.key == gcInfo.key);
        if (log == null)
        {
            log = new AssetLog { id = gcInfo.id, key = gcInfo.key };
            _logs.Add(log);
        }
        log.storedTicks = DateTime.Now.Ticks;
        SaveLogs();
    }
    #endregion

    #region Private Methods
    private static string Get3DKey(string courseKey, int hole)
    {
        return $"{courseKey.ToLower()}{hole:00}";
    }

    private static IEnumerable<string> GetAssetKeys(GolfCourseInfo gcInfo)
    {
        for (int i = 1; i <= gcInfo.holes; i++)
        {
            yield return Get3DKey(gcInfo.key, i);
        }
        yield return IVAddressableManager.Get3DBackgroundKey(gcInfo.key);
    }

    /// <summary>
    /// Bytes of the vertex and uv data of the object's meshes.
    /// </summary>
    private static long MeasureMeshData(GameObject go)
    {
        long size = 0;
        foreach (var meshFilter in go.GetComponentsInChildren<MeshFilter>())
        {
            var mesh = meshFilter.sharedMesh;
            if (mesh != null)
            {
                size += mesh.vertices.Length * 12L + mesh.uv.Length * 8L;
            }
        }
        return size;
    }

    private void UpdateTotalSize()
    {
        long total = 0;
        foreach (var log in _logs)
        {
            total += log.size;
        }
        TotalSize = total;
    }

    private void LoadLogs()
    {
        string json = PlayerPrefs.GetString(LOG_PREFS_KEY);
        _logs = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<AssetLog>>(json);
        _logs ??= new List<AssetLog>();
    }

    private void SaveLogs()
    {
        PlayerPrefs.SetString(LOG_PREFS_KEY, JsonConvert.SerializeObject(_logs));
    }
    #endregion
}
