/*
 * Holds the user's game settings as static properties, filled with defaults by the static
 * constructor. The near-pin and putting settings are stored in private fields behind setters that
 * pass the new value to that setting's listeners, kept in a dictionary of combined delegates.
 * SetGameSettingFromJson first resets every setting, then writes each matching JSON key through
 * its property setter by reflection. Because of this, listeners see the reset value and then the
 * loaded value for the event-raising settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The user's game settings. The practice-mode settings named in IVGameSettingEnum raise their
/// event with the new value whenever they are set.
/// </summary>
public static class IVGameSettingManager
{
    public enum ModelQuality
    {
        Low,
        Medium,
        High,
    }

    #region event
    /// <summary>
    /// Each key holds one combined delegate. Adding the same listener twice makes it run twice per
    /// raise. Removing the last listener leaves the key with a null value, which RaiseEvent
    /// tolerates.
    /// </summary>
    private static readonly Dictionary<IVGameSettingEnum, UnityAction<object>> _listeners = new Dictionary<IVGameSettingEnum, UnityAction<object>>();

    public static void AddListener(IVGameSettingEnum setting, UnityAction<object> listener)
    {
        // A missing key leaves listeners null, and null plus a delegate yields just that delegate,
        // so the first listener needs no special case.
        _listeners.TryGetValue(setting, out UnityAction<object> listeners);
        _listeners[setting] = listeners + listener;
    }

    public static void RemoveListener(IVGameSettingEnum setting, UnityAction<object> listener)
    {
        if (_listeners.TryGetValue(setting, out UnityAction<object> listeners))
        {
            _listeners[setting] = listeners - listener;
        }
    }

    /// <summary>
    /// Only the property setters call this, so code outside this class cannot raise a change
    /// without storing the value.
    /// </summary>
    private static void RaiseEvent(IVGameSettingEnum setting, object value)
    {
        if (_listeners.TryGetValue(setting, out UnityAction<object> listeners))
        {
            // The value arrives boxed as its declared type, for example an int for
            // NP_DistanceFixed and a DistanceModeOption for NP_DistanceMode. A listener must unbox
            // it as that same type.
            listeners?.Invoke(value);
        }
    }
    #endregion

    #region general
    public static DistanceUnitOption DistanceUnit { get; set; }
    public static ModelQuality GraphicQuality { get; set; }
    public static GreenSpeedOption GreenSpeed { get; set; }
    public static ConcedeOption Concede { get; set; }
    #endregion

    #region game (round)
    /// <summary>
    /// The int value is the number of players, 1 to 4.
    /// </summary>
    public static GM_NumOfPlayerOption GM_NumOfPlayer { get; set; }
    public static OnOffOption GM_AutoPutt { get; set; }
    /// <summary>
    /// Course ids (GolfCourseInfo.id) of the round's first and second nine.
    /// </summary>
    public static int GM_Front9Hole { get; set; }
    public static int GM_Back9Hole { get; set; }
    /// <summary>
    /// Course id (GolfCourseInfo.id) chosen for the round.
    /// </summary>
    public static int GM_Course { get; set; }
    public static GM_WindStrengthOption GM_WindStrength { get; set; }
    public static GM_PlayModeOption GM_PlayMode { get; set; }
    #endregion

    #region near pin
    private static DistanceModeOption _npDistanceMode;
    private static int _npDistanceFixed;
    private static int _npDistanceMin;
    private static int _npDistanceMax;
    private static OnOffOption _npPutting;
    private static DifficultyLevelOption _npGreenLevel;

    public static DistanceModeOption NP_DistanceMode
    {
        get => _npDistanceMode;
        // The event is raised on every set, even when the value is unchanged.
        set { _npDistanceMode = value; RaiseEvent(IVGameSettingEnum.NP_DistanceMode, value); }
    }

    /// <summary>
    /// Step of the fixed distance: 10 + 10 * step yards.
    /// </summary>
    public static int NP_DistanceFixed
    {
        get => _npDistanceFixed;
        // The default step 3 gives 10 + 10 * 3 = 40 yards.
        set { _npDistanceFixed = value; RaiseEvent(IVGameSettingEnum.NP_DistanceFixed, value); }
    }

    public static int NP_DistanceMin
    {
        get => _npDistanceMin;
        set { _npDistanceMin = value; RaiseEvent(IVGameSettingEnum.NP_DistanceMin, value); }
    }

    public static int NP_DistanceMax
    {
        get => _npDistanceMax;
        set { _npDistanceMax = value; RaiseEvent(IVGameSettingEnum.NP_DistanceMax, value); }
    }

    public static OnOffOption NP_Putting
    {
        get => _npPutting;
        set { _npPutting = value; RaiseEvent(IVGameSettingEnum.NP_Putting, value); }
    }

    public static DifficultyLevelOption NP_GreenLevel
    {
        get => _npGreenLevel;
        set { _npGreenLevel = value; RaiseEvent(IVGameSettingEnum.NP_GreenLevel, value); }
    }
    #endregion

    #region putting
    private static DistanceModeOption _ptDistanceMode;
    private static int _ptDistanceFixed;
    private static int _ptDistanceMin;
    private static int _ptDistanceMax;

    public static DistanceModeOption PT_DistanceMode
    {
        get => _ptDistanceMode;
        set { _ptDistanceMode = value; RaiseEvent(IVGameSettingEnum.PT_DistanceMode, value); }
    }

    /// <summary>
    /// Step of the fixed distance: 5 + 5 * step feet in YardFeet, else 2 + step yards.
    /// </summary>
    public static int PT_DistanceFixed
    {
        get => _ptDistanceFixed;
        // The default step 1 gives 10 feet in YardFeet, otherwise 3 yards.
        set { _ptDistanceFixed = value; RaiseEvent(IVGameSettingEnum.PT_DistanceFixed, value); }
    }

    public static int PT_DistanceMin
    {
        get => _ptDistanceMin;
        set { _ptDistanceMin = value; RaiseEvent(IVGameSettingEnum.PT_DistanceMin, value); }
    }

    public static int PT_DistanceMax
    {
        get => _ptDistanceMax;
        set { _ptDistanceMax = value; RaiseEvent(IVGameSettingEnum.PT_DistanceMax, value); }
    }
    #endregion

    #region defaults and json
    /// <summary>
    /// Course id of the 2D course shipped in the course data (Data/golf_course_info_datas).
    /// </summary>
    private const int DEFAULT_COURSE_ID = 1;

    /// <summary>
    /// This runs before the first use of any member, so every getter returns a default. No listener
    /// can exist yet, so the events raised here reach nobody.
    /// </summary>
    static IVGameSettingManager()
    {
        ResetGameSetting();
    }

    /// <summary>
    /// Puts every setting back to its default.
    /// </summary>
    public static void ResetGameSetting()
    {
        DistanceUnit = DistanceUnitOption.YardYard;
        GraphicQuality = ModelQuality.High;
        GreenSpeed = GreenSpeedOption.Normal;
        Concede = ConcedeOption.On;

        GM_NumOfPlayer = GM_NumOfPlayerOption.One;
        GM_AutoPutt = OnOffOption.Off;
        GM_Course = DEFAULT_COURSE_ID;
        GM_Front9Hole = DEFAULT_COURSE_ID;
        GM_Back9Hole = DEFAULT_COURSE_ID;
        GM_WindStrength = GM_WindStrengthOption.None;
        GM_PlayMode = GM_PlayModeOption.Stroke;

        // These assignments go through the event-raising setters. A later reset, including the one
        // inside SetGameSettingFromJson, therefore sends each default to the current listeners.
        NP_DistanceMode = DistanceModeOption.Fixed;
        NP_DistanceFixed = 3;
        NP_DistanceMin = 1;
        NP_DistanceMax = 5;
        NP_Putting = OnOffOption.Off;
        NP_GreenLevel = DifficultyLevelOption.Medium;

        PT_DistanceMode = DistanceModeOption.Fixed;
        PT_DistanceFixed = 1;
        PT_DistanceMin = 0;
        PT_DistanceMax = 4;
    }

    /// <summary>
    /// Defaults, then the values of a JSON object whose keys are setting names, e.g.
    /// {"DistanceUnit":"Meter","GM_Course":1,"NP_DistanceFixed":4} (enums by name or number).
    /// Null or empty leaves the defaults; unknown keys and bad values are skipped with a log line.
    /// </summary>
    public static void SetGameSettingFromJson(string json)
    {
        // Resetting first means a key absent from the JSON gets its default rather than the value
        // left by an earlier load.
        ResetGameSetting();
        if (string.IsNullOrEmpty(json)) return;

        JObject values;
        try
        {
            // Malformed text, or valid JSON that is not an object (an array, for example), throws
            // here, and every setting keeps its default.
            values = JObject.Parse(json);
        }
        catch (JsonException e)
        {
            Debug.LogError($"[IVGameSettingManager] settings are not a JSON object: {e.Message}");
            return;
        }

        foreach (KeyValuePair<string, JToken> item in values)
        {
            // The lookup matches the exact, case-sensitive property name. A key like "gm_course"
            // or the name of a private field is skipped as unknown.
            PropertyInfo property = typeof(IVGameSettingManager).GetProperty(item.Key, BindingFlags.Public | BindingFlags.Static);
            if (property == null || !property.CanWrite)
            {
                Debug.Log($"[IVGameSettingManager] unknown setting skipped: {item.Key}");
                continue;
            }

            object value;
            try
            {
                // Enums convert from a name or a number. Conversion failures of the four caught
                // kinds become null; any other exception leaves this method.
                value = item.Value.ToObject(property.PropertyType);
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is OverflowException)
            {
                value = null;
            }

            // ToObject accepts any number for an enum, so IsDefined rejects values with no named
            // member, such as 99. Int settings get no range check, so an NP_DistanceFixed of 500
            // is stored.
            if (value == null || (property.PropertyType.IsEnum && !Enum.IsDefined(property.PropertyType, value)))
            {
                Debug.LogError($"[IVGameSettingManager] bad value for {item.Key}: {item.Value}");
                continue;
            }
            // Going through the setter means an NP_ or PT_ key raises its event a second time, now
            // with the loaded value. Keys are applied in the order they appear in the JSON.
            property.SetValue(null, value);
        }
    }
    #endregion
}
