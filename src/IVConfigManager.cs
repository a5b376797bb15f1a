using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Fills IVConfig. The answer is local: the "config" data file gives the timeout and the map CDN
/// address (a folder of the app, made a file URI), and the public IP is this machine's own
/// address; no remote host is asked.
/// </summary>
public class IVConfigManager : MonoBehaviour
{
    #region Fields
    private const string CONFIG_KEY = "config";

    private class ConfigAnswer
    {
        public int? IV_TIMEOUT_BESTHTTP;
        public string IV_GET_MAP_CDN_TEXT;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Loads the config answer and sets IVConfig; values missing from it keep their defaults. A
    /// failed load opens the error popup (retry restarts the intro, quit quits).
    /// </summary>
    public IEnumerator UpdateConfig()
    {
        ConfigAnswer answer = null;
        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<TextAsset>(CONFIG_KEY, true, asset =>
        {
            answer = JsonConvert.DeserializeObject<ConfigAnswer>(asset.text);
        }, new IVRetryCallback(() => IVSceneController.Instance.Restart(), IVRetryCallback.QuitType.Quit)));

        if (answer != null)
        {
            if (answer.IV_TIMEOUT_BESTHTTP.HasValue)
                IVConfig.IV_TIMEOUT_BESTHTTP = answer.IV_TIMEOUT_BESTHTTP.Value;
            if (answer.IV_GET_MAP_CDN_TEXT != null)
                IVConfig.IV_GET_MAP_CDN_TEXT = ToBaseUri(answer.IV_GET_MAP_CDN_TEXT);
        }

        IVConfig.UserPublicIP = GetLocalAddress();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// An absolute URI as it is; a relative path as the file URI of that folder under the app's
    /// base directory. Always ends with '/', so relative paths can be appended.
    /// </summary>
    private static string ToBaseUri(string address)
    {
        if (!Uri.TryCreate(address, UriKind.Absolute, out Uri uri))
        {
            uri = new Uri(Path.Combine(AppContext.BaseDirectory, address));
        }

        string text = uri.AbsoluteUri;
        return text.EndsWith("/") ? text : text + "/";
    }

    /// <summary>
    /// The first IPv4 address of a network interface that is up and not the loopback; the
    /// loopback address when there is none.
    /// </summary>
    private static string GetLocalAddress()
    {
        System.Net.IPAddress address = null;
        try
        {
            address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
        }
        catch (NetworkInformationException e)
        {
            Debug.LogException(e);
        }

        return (address ?? System.Net.IPAddress.Loopback).ToString();
    }
    #endregion
}
