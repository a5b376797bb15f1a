// Tests' set-up: the host doing Unity's part, run in-process (fresh engine and data folder, log captured).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
    /// <summary>Lines logged since the last Start.</summary>
    public static List<string> Log { get; } = new List<string>();

    static TestHost()
    {
        EngineHost.Logged += Log.Add;
    }

    /// <summary>Resets the engine, starts the program at the scene and runs it for the seconds given.</summary>
    public static List<string> Start(string scene, float seconds)
    {
        EngineHost.Reset();
        // A quit in an earlier test leaves each singleton's Quitting set (Instance null): a restart clears it.
        foreach (var t in typeof(IVIntro).Assembly.GetTypes())
            if (t.BaseType?.IsGenericType == true && t.BaseType.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>))
                t.BaseType.GetProperty("Quitting", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        // A fresh process has no listeners left on the game's static event buses.
        foreach (var (type, name) in new[] { (typeof(IVGameEvent), "_events"), (typeof(IVGameSettingManager), "_listeners") })
            ((System.Collections.IDictionary)type.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
        var folder = Path.Combine(Path.GetTempPath(), "golf-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        EngineHost.PersistentDataPath = folder;
        Log.Clear();
        IVGameSettingManager.ResetGameSetting();
        IVGameSaveManager.IsLoad = false;
        VELSALIO.Web.Api.ResetForTests();
        Program.Start(scene);
        EngineHost.RunFor(seconds);
        return Log;
    }

    /// <summary>Reads a field or property of any visibility: of the object, or static of the type when target is a Type.</summary>
    public static T Private<T>(object target, string name)
    {
        const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
        var instance = target is Type ? null : target;
        for (var type = target as Type ?? target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, all);
            if (field != null) return (T)field.GetValue(instance);
            var property = type.GetProperty(name, all);
            if (property != null) return (T)property.GetValue(instance);
        }
        throw new MissingMemberException(target.ToString(), name);
    }
}
