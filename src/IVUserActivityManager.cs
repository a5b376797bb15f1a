/*
 * Sends user activity records to the server. Each Log method builds an IVUserActivity with a local
 * timestamp in yyyy-MM-dd HH:mm:ss form, an activity name and string key-value messages. It then
 * uploads the record with Api.UploadUserActivity under the user's UUID and no callback. Device
 * connection and the unloading of the loading scene are logged through game events registered in
 * OnAwake and removed in OnDestroy; the other methods are called directly. Every method except
 * LogLogInOut returns early unless a non-guest user is logged in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Ookii.Dialogs;
using Newtonsoft.Json;

using VELSALIO.Model;
using VELSALIO.Web;

public class IVUserActivityManager : SingletonMonoBehaviour<IVUserActivityManager>
{
    protected override void OnAwake()
    {
        IVGameEvent.AddListener(IVGameEventEnum.DeviceConnected, LogDeviceConnect);
        IVGameEvent.AddListener(IVGameEventEnum.LoadingSceneUnloaded, LogSceneEntrance);
    }

    protected void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.DeviceConnected, LogDeviceConnect);
        IVGameEvent.RemoveListener(IVGameEventEnum.LoadingSceneUnloaded, LogSceneEntrance);
    }

    public void LogLogInOut(bool isLogin)
    {
        // LogLogInOut has no login check, so it runs in any state, including for guests.
        IVUserActivity activity = new IVUserActivity();
        activity.activity = isLogin ? "Login" : "Logout";
        activity.at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        activity.AddMessage("ip", IVConfig.UserPublicIP);
        activity.AddMessage("server location", IVConfig.IV_GET_MAP_CDN_TEXT);
        activity.AddMessage("app version", Application.version);
        activity.AddMessage("device model", SystemInfo.deviceModel);

        Api.UploadUserActivity(IVUserManager.Instance.UUID, activity, null);
    }

    public void LogDeviceConnect()
    {
        // Guests and logged-out users are skipped before anything is built or sent.
        if (!IVUserManager.Instance.IsLogin || IVUserManager.Instance.IsGuest)
            return;

        IVUserActivity activity = new IVUserActivity();
        activity.activity = "Device Connect";
        activity.at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        activity.AddMessage("serial number", SQGConnector.CONNECTED_DEVICE_SERIALNUMBER);
        activity.AddMessage("mmi version", SQGConnector.CONNECTED_DEVICE_MMI_VERSION);
        activity.AddMessage("lm version", SQGConnector.CONNECTED_DEVICE_LM_VERSION);

        Api.UploadUserActivity(IVUserManager.Instance.UUID, activity, null);
    }

    public void LogSceneEntrance()
    {
        if (!IVUserManager.Instance.IsLogin || IVUserManager.Instance.IsGuest)
            return;

        IVUserActivity activity = new IVUserActivity();
        activity.activity = "Scene Change";
        activity.at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // When raised by LoadingSceneUnloaded, records the scene that IVSceneController reports as
        // current at that moment.
        activity.AddMessage("to", IVSceneController.CurrentScene.ToString());

        Api.UploadUserActivity(IVUserManager.Instance.UUID, activity, null);
    }

    public void LogDownloadImages(List<Dictionary<string, string>> downloadLog)
    {
        if (!IVUserManager.Instance.IsLogin || IVUserManager.Instance.IsGuest)
            return;

        IVUserActivity activity = new IVUserActivity();
        activity.activity = "Image Download";
        activity.at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        // Each entry becomes one JSON message under Image0, Image1 and so on; an empty list
        // uploads an activity whose message stays null.
        for (int i = 0; i < downloadLog.Count; i++)
        {
            string entryJson = JsonConvert.SerializeObject(downloadLog[i]);
            activity.AddMessage(String.Format("Image{0}", i), entryJson);
        }

        Api.UploadUserActivity(IVUserManager.Instance.UUID, activity, null);
    }

    public void LogCouponResisterFail(string stateCode)
    {
        if (!IVUserManager.Instance.IsLogin || IVUserManager.Instance.IsGuest)
            return;

        IVUserActivity activity = new IVUserActivity();
        activity.activity = "Fail to Resister Coupon";
        activity.at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        activity.AddMessage("error_code", stateCode);

        Api.UploadUserActivity(IVUserManager.Instance.UUID, activity, null);
    }

    public void LogCreditChanged(int previous, int current, string reason, bool isDeviceCredit = false)
    {
        if (!IVUserManager.Instance.IsLogin || IVUserManager.Instance.IsGuest)
            return;

        IVUserActivity activity = new IVUserActivity();
        activity.activity = "Credit Changed";
        activity.at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // Device credit is tagged Device and anything else Charged; both amounts are sent as
        // decimal strings.
        activity.AddMessage("type", isDeviceCredit ? "Device" : "Charged");
        activity.AddMessage("previous", previous.ToString());
        activity.AddMessage("current", current.ToString());
        activity.AddMessage("reason", reason);

        Api.UploadUserActivity(IVUserManager.Instance.UUID, activity, null);
    }

    public void LogGameEnd(
            long downloadAddressableSize, 
            long downloadCubeSize, int downloadCubeCount, 
            long download360Size, int download360Count)
    {
        if (!IVUserManager.Instance.IsLogin || IVUserManager.Instance.IsGuest)
            return;

        IVUserActivity activity = new IVUserActivity();
        activity.activity = "Game End";
        activity.at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // Sizes and counts are passed through as given, converted to strings without any unit
        // change.
        activity.AddMessage("downloaded addressable size", downloadAddressableSize.ToString());
        activity.AddMessage("downloaded cubemap image size", downloadCubeSize.ToString());
        activity.AddMessage("downloaded cubemap image count", downloadCubeCount.ToString());
        activity.AddMessage("downloaded 360 image size", download360Size.ToString());
        activity.AddMessage("downloaded 360 image count", download360Count.ToString());

        Api.UploadUserActivity(IVUserManager.Instance.UUID, activity, null);
    }

    /// <summary>
    /// Serialized with Newtonsoft.Json under the property names below; _id is never set by this
    /// class.
    /// </summary>
    [Serializable]
    public struct IVUserActivity
    {
        [JsonProperty("_id")]
        public string id;
        [JsonProperty("at")]
        public string at;
        [JsonProperty("activity")]
        public string activity;
        [JsonProperty("message")]
        public Dictionary<string, string> message;

        /// <summary>
        /// The dictionary is created on first use, and a repeated key overwrites the earlier value
        /// instead of throwing as Dictionary.Add would.
        /// </summary>
        public void AddMessage(string key, string value)
        { 
            if(message == null) 
                message = new Dictionary<string, string>();

            if (message.ContainsKey(key))
                message[key] = value;
            else
                message.Add(key, value);
        }
    }
}
