using System.Collections.Generic;

/// <summary>
/// Keeps the metadata a crash report would carry (scene, user). No crash service runs here, so
/// the values are only held for a report.
/// </summary>
public static class IVCrashReporter
{
    public enum MetaDataKey
    {
        Scene,
        User_ID,
        Nickname,
    }

    private static readonly Dictionary<MetaDataKey, string> _metaData = new Dictionary<MetaDataKey, string>();

    public static void SetMetaData(MetaDataKey key, string value)
    {
        _metaData[key] = value;
    }
}
