/*
 * Drives the loading screen. Awake subscribes to SceneLoaded, sets the title, frees unused memory
 * and starts the progress bar, and Start begins loading. For a 3D game, LoadScene first downloads
 * the course assets, then loads the current scene and holds activation until progress reaches 0.9.
 * The bar eases toward _loadingProgressValue, which becomes 1 only when SceneLoaded fires; the
 * loading scene then unloads itself.
 */
using System.Collections;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IVLoadingSystem : MonoBehaviour
{
    [SerializeField]
    private Camera Camera = null;

    [Space]
    [SerializeField]
    private TMP_Text LoadingText = null;
    [SerializeField]
    private TMP_Text TitleText = null;
    [SerializeField]
    private TMP_Text SliderText = null;
    [SerializeField]
    private TMP_Text ErrorText = null;
    [SerializeField]
    private GameObject SliderContainer = null;
    [SerializeField]
    private Button SampleButton = null;
    [SerializeField]
    private GameObject _performanceMessage = null;

    private AsyncOperation _asyncTask;
    private Coroutine _progressCoroutine;

    private float _loadingProgressValue = 0;

    public void Awake()
    {
        IVGameEvent.AddListener(IVGameEventEnum.SceneLoaded, OnSceneLoaded);

        // The title first shows the scene enum name without "_SCENE", for example MAIN_SCENE
        // becomes MAIN, before the localized key replaces it.
        TitleText.text = IVSceneController.CurrentScene.ToString().Replace("_SCENE", "");
        _performanceMessage.SetActive(IVSceneController.Is3DScene);
        
        TitleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(IVSceneController.CurrentScene.ToString());

        Resources.UnloadUnusedAssets();
        GC.Collect();

        _progressCoroutine = StartCoroutine(ProgressBar());
    }

    private void Start()
    {
        StartCoroutine(LoadScene());
    }

    private void OnDestroy()
    {
        if(IVSceneController.Is3DScene)
        {
            IVGraphicQualitySetter.SetGame3DDeviceResolution();
        }

        IVGameEvent.RaiseEvent(IVGameEventEnum.LoadingSceneUnloaded);
    }

    public IEnumerator LoadScene()
    {
        yield return null;
        // The target value goes to 0.05, rises to at most 0.4 during the download, and is set to
        // 0.4 once the scene load starts.
        _loadingProgressValue = 0.05f;

        if (IVSceneController.IsAnyGameScene 
            && IVGolfCourseManager.Instance.CurrentGCInfo.gameMode == GolfCourseInfo.GameMode.MODE_3D)
        {
            yield return StartCoroutine(Download3DAsset());
        }

        _asyncTask = IVSceneController.LoadCurrentSceneAsync();
        _loadingProgressValue = 0.4f;

        // With activation disallowed, Unity holds the reported progress at 0.9, so the loop below
        // waits for that value before allowing activation.
        _asyncTask.allowSceneActivation = false;

        while (_asyncTask.progress < 0.9f)
        {
            yield return null;
        }

        _asyncTask.allowSceneActivation = true;
    }

    private IEnumerator Download3DAsset()
    {
        GolfCourseInfo gcInfo = IVGolfCourseManager.Instance.CurrentGCInfo;

        // Each hole gets one key: the lowercased course key plus a two-digit number, for example
        // "abc01" to "abc18" for an 18-hole course "ABC". The last slot is then overwritten with
        // the background key.
        string[] keys = new string[gcInfo.holes + 1];
        for(int i = 0; i < keys.Length; i++)
        {
            keys[i] = $"{gcInfo.key.ToLower()}{(i + 1):00}";
        }
        keys[gcInfo.holes] = IVAddressableManager.Get3DBackgroundKey(gcInfo.key);
        
        float prevProgress = _loadingProgressValue;
        yield return StartCoroutine(IVAsset3DStroageManager.Instance.TrimAsset(gcInfo));

        yield return StartCoroutine(IVAddressableManager.Instance.DownloadAssets(keys, success => 
        {
            if (success)
            {
                IVAsset3DStroageManager.Instance.AddAssetLog(gcInfo);
            }
        }, percent =>
        {
            // Download percent fills at most 0.4 of the bar, clamped between the value before the
            // download and 0.4.
            _loadingProgressValue = Mathf.Clamp(IVUtil.CalculateProgressValue(_loadingProgressValue, percent * 0.4f), prevProgress, 0.4f);
        }));

        DateTime start = DateTime.Now;
        yield return StartCoroutine(IVAsset3DStroageManager.Instance.CheckAsset3DSize(gcInfo));
        DateTime end = DateTime.Now;

        Debug.Log($"Check Asset 3D size :{(end-start).TotalMilliseconds}ms");
    }

    public IEnumerator ProgressBar()
    {
        Slider slider = SliderContainer.GetComponent<Slider>();
        float value = 0;
        float time = 0;

        // By operator precedence the loop always runs while value is below 1. After reaching 1 it
        // keeps running for up to 40 seconds in total while BLE is connected and capacity charge
        // is not done.
        while (value < 1 || !IVHomeGolfManager.Instance.IsCapacityCharge && SQGConnector.Instance.IsBLEConnected && time < 40)
        {
            value = IVUtil.CalculateProgressValue(value, _loadingProgressValue);
            SliderText.text = (value * 100).ToString("N0") + "%";
            slider.value = value;

            time += Time.deltaTime;

            yield return null;
        }

        slider.value = 1;
        yield return null;

        // Unloading this scene triggers OnDestroy, which applies the 3D resolution and raises
        // LoadingSceneUnloaded.
        SceneManager.UnloadSceneAsync("LoadingScene");
    }

    private void OnSceneLoaded()
    {
        // The listener is removed on the first SceneLoaded, so later events no longer reach this
        // object.
        IVGameEvent.RemoveListener(IVGameEventEnum.SceneLoaded, OnSceneLoaded);

        _loadingProgressValue = 1;
    }
}
