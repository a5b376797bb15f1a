using System;
using System.IO;

/// <summary>
/// Network configuration; IVConfigManager fills the values from the config answer.
/// </summary>
public static class IVConfig
{
    /// <summary>
    /// Connect and request timeout of the HTTP client, in seconds.
    /// </summary>
    public static int IV_TIMEOUT_BESTHTTP = 30;

    /// <summary>
    /// The user's IP address, as IVConfigManager finds it.
    /// </summary>
    public static string UserPublicIP = string.Empty;

    /// <summary>
    /// Base address of the map CDN (panoramas and hole spot data), ending in '/'. By default the
    /// local stand-in: the file URI of the Data/MapCDN folder beside the program.
    /// </summary>
    public static string IV_GET_MAP_CDN_TEXT = new Uri(Path.Combine(AppContext.BaseDirectory, "Data", "MapCDN") + "/").AbsoluteUri;
}
