// Stand-in for the Unity engine (not Unity's code): PlayerPrefs in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class PlayerPrefs
{
    // t: "s", "i" or "f"; v: the value as invariant text.
    sealed class Entry { public string t { get; set; } public string v { get; set; } }
    static Dictionary<string, Entry> data;
    static string loadedFrom;
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

    static Dictionary<string, Entry> Data
    {
        get
        {
            string path = FilePath;
            if (data == null || loadedFrom != path)
            {
                data = new Dictionary<string, Entry>();
                loadedFrom = path;
                try { if (File.Exists(path)) data = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path)) ?? data; }
                catch (System.Exception e) { Debug.Log("[Warning] PlayerPrefs file unreadable: " + e.Message); }
            }
            return data;
        }
    }

    internal static void Reload() { data = null; }

    /// <summary>
    /// Each set writes the whole file to disk at once, whereas Unity keeps changes in memory until
    /// PlayerPrefs.Save or quitting.
    /// </summary>
    static void Put(string key, string type, string value) { Data[key] = new Entry { t = type, v = value }; Save(); }
    static string Get(string key, string type) => Data.TryGetValue(key, out var e) && e.t == type ? e.v : null;
    static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));

    public static void SetString(string key, string value) => Put(key, "s", value ?? "");
    public static void SetInt(string key, int value) => Put(key, "i", value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string key, float value) => Put(key, "f", value.ToString("R", CultureInfo.InvariantCulture));
    public static string GetString(string key) => Get(key, "s") ?? "";
    public static int GetInt(string key) => GetInt(key, 0);
    public static int GetInt(string key, int defaultValue) { var v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
    public static float GetFloat(string key) { var v = Get(key, "f"); return v == null ? 0f : float.Parse(v, CultureInfo.InvariantCulture); }
    public static void DeleteAll() { Data.Clear(); Save(); }
}
