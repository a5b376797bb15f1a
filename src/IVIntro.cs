/*
 * Runs the app's boot sequence. Awake fixes the letterbox, culture, HTTP timeouts, frame rate and
 * data path. Start then waits in turn for localization, the compatibility check, the config update
 * and the notification download, while the SQGConnect scene loads additively alongside. Next, five
 * downloads start together, each reporting into one IVDownloadFlag. The main scene opens only when
 * all five have finished and the flag reports success.
 */
using System.Collections;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using BestHTTP;
using System;

public class IVIntro : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _messageText;
    [Space]
    [SerializeField]
    private IVCompatibilityManager _compatibilityManager;
    [SerializeField]
    private IVConfigManager _configManager;

    private void Awake()
    {
        IVUtil.SetCameraLetterBoxMenu(Camera.main, 0, 0, 0);
        // A fixed culture keeps number and date formatting the same on every device.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");

        HTTPManager.UseAlternateSSLDefaultValue = false;
        // The connect and request timeouts both use the same configured number of seconds.
        HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(IVConfig.IV_TIMEOUT_BESTHTTP);
        HTTPManager.RequestTimeout = TimeSpan.FromSeconds(IVConfig.IV_TIMEOUT_BESTHTTP);

        SetTargetFrameRate();

        IVGlobalConstants.dataPath = Application.persistentDataPath;
    }

    private IEnumerator Start()
    {
        yield return new WaitUntil(() => IVLocalizationManager.Instance.Localized);
        Debug.Log("Localized Done. " + DateTime.Now.ToString("hh-mm-ss"));

        yield return StartCoroutine(_compatibilityManager.CheckCompatibility());
        Debug.Log("CheckCompatibility Done. " + DateTime.Now.ToString("hh-mm-ss"));

        // This load is not awaited and runs alongside UpdateConfig.
        SceneManager.LoadSceneAsync("SQGConnect", LoadSceneMode.Additive);
        yield return StartCoroutine(_configManager.UpdateConfig());
        Debug.Log("UpdateConfig Done. " + DateTime.Now.ToString("hh-mm-ss"));

        yield return new WaitUntil(() => IVNotificationManager.Instance.requestFinished);
        Debug.Log("Notification Download Done. " + DateTime.Now.ToString("hh-mm-ss"));

        _messageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Loading");

        // The flag is sized for the five SetDownloadFlag callbacks below. Only the common-asset
        // download can report false; the other four always pass true.
        IVDownloadFlag addressableFlag = new IVDownloadFlag(5);
        StartCoroutine(IVAddressableManager.Instance.DownloadCommonAssets(_messageText, isSuccess =>
        {
            Debug.Log($"Common Asset Download Done. {isSuccess} {DateTime.Now.ToString("hh-mm-ss")}");
            addressableFlag.SetDownloadFlag(isSuccess);

            // The loading text is refreshed 0.2 seconds later, with a null check because the intro
            // object may be destroyed by then.
            IVHelper.Instance.WaitTimeAct(0.2f, () =>
            {
                if(_messageText != null)
                    _messageText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Scene.Loading");
            });
        }, new IVRetryCallback(() =>
            {
                IVSceneController.Instance.Restart();
            }, IVRetryCallback.QuitType.Quit)));

        StartCoroutine(IVGolfCourseManager.Instance.GetCourseInfoListFromAddressable(() =>
        {
            Debug.Log("GetCourseInfoListFromAddressable Done. " + DateTime.Now.ToString("hh-mm-ss"));
            addressableFlag.SetDownloadFlag(true);
        }));

        IVClubInfoManager.Instance.GetClubInfosFromAddressable(() =>
        {
            Debug.Log("GetClubInfosFromAddressable Done. " + DateTime.Now.ToString("hh-mm-ss"));
            addressableFlag.SetDownloadFlag(true);
        });

        StartCoroutine(IVTreeDataManager.Instance.GetTreeDatasFromAddressable(() =>
        {
            Debug.Log("GetTreeColorSetterFromAddressable Done. " + DateTime.Now.ToString("hh-mm-ss"));
            addressableFlag.SetDownloadFlag(true);
        }));

        StartCoroutine(IVAsset3DStroageManager.Instance.CheckAsset3DSize(() =>
        {
            Debug.Log("CheckAsset3DSize Done. " + DateTime.Now.ToString("hh-mm-ss"));
            addressableFlag.SetDownloadFlag(true);
        }));

        // This polls once per frame. If the flag ends without success, this coroutine changes no
        // scene.
        while (addressableFlag.Downloading)
        {
            yield return null;
        }

        if (addressableFlag.DownloadSuccess)
        {
            IVSceneController.ChangeSceneTo(IVSceneEnum.MAIN_SCENE);
        }
    }

    private void SetTargetFrameRate()
    {
        // On Windows, vSyncCount divides the refresh rate down to about 30 fps. For example, 60 Hz
        // gives 2 (30 fps), 100 Hz gives 3, and 144 Hz gives 4 (36 fps); 30 Hz or less turns vsync
        // off.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            var refreshRate = Screen.currentResolution.refreshRateRatio.value;
            if (refreshRate <= 30f)
            {
                QualitySettings.vSyncCount = 0;
            }
            else if (refreshRate < 55f)
            {
                QualitySettings.vSyncCount = 1;
            }
            else if (refreshRate < 85f)
            {
                QualitySettings.vSyncCount = 2;
            }
            else if (refreshRate < 115f)
            {
                QualitySettings.vSyncCount = 3;
            }
            else
            {
                QualitySettings.vSyncCount = 4;
            }

            // The window goes full screen at the display's native resolution.
            Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, true);
        }
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On mobile the screen never dims, the frame rate is capped at 30 and the orientation
            // is locked to landscape.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }
}
