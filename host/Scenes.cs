// The start (host doing Unity's part): builders of the scenes besides the play scenes (PlayScenes),
// creating the objects each scene file holds and setting their serialized fields.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The four player assets (one per slot), shared by the managers and the play scenes.</summary>
    public static IVPlayerInfoSO[] Players { get; private set; }

    public static void RegisterAll()
    {
        Players = Enumerable.Range(1, 4).Select(i =>
        {
            var player = ScriptableObject.CreateInstance<IVPlayerInfoSO>();
            player.name = "Player" + i;
            return player;
        }).ToArray();

        EngineHost.RegisterScene("Intro", Intro);
        EngineHost.RegisterScene("Main", MainMenu);
        EngineHost.RegisterScene("SQGConnect", () => Make.Go("SQGConnector").AddComponent<SQGConnector>());
        EngineHost.RegisterScene("LoadingScene", Loading);
        PlayScenes.Register();
        EngineHost.RegisterScene("Multi", () => { });
        EngineHost.RegisterScene("MinimapCapture", () =>
        {
            InDataFolder();
            Make.Add<Light>("UniStorm Sun", null);
            Make.Add<Light>("Land Light", null);
            RenderSettings.skybox = new Material(Shader.Find("Skybox/Cubemap")) { name = "Skybox" };
            Cam("Main Camera", true).gameObject.AddComponent<IVMinimapCapture>();
        });
        EngineHost.RegisterScene("MinimapNPCapture", () => { InDataFolder(); Cam("Main Camera", true).gameObject.AddComponent<IVMinimapNPCapture>(); });
    }

    /// <summary>The capture tools save to "D:/MinimapCapture", a Windows drive folder; off Windows that path
    /// is relative, so it is kept under the data folder.</summary>
    private static void InDataFolder() => System.IO.Directory.SetCurrentDirectory(Application.persistentDataPath);

    private static Camera Cam(string name, bool orthographic = false)
    {
        var camera = Make.Add<Camera>(name, null);
        camera.orthographic = orthographic;
        camera.gameObject.tag = "MainCamera";
        return camera;
    }

    /// <summary>Start-up: the intro with its message, and the persistent managers that need fields.</summary>
    private static void Intro()
    {
        Cam("Main Camera");
        Make.Add<EventSystem>("EventSystem", null);
        var message = Make.Text("MessageText", Make.Add<Canvas>("Canvas", null).transform);
        message.gameObject.AddComponent<IVLocalizedText>();
        Make.Add<IVIntro>("IVIntro", null, ("_messageText", message),
            ("_compatibilityManager", Make.Add<IVCompatibilityManager>("IVCompatibilityManager", null)),
            ("_configManager", Make.Add<IVConfigManager>("IVConfigManager", null)));
        Make.Add<IVGameSaveManager>("IVGameSaveManager", null, ("_playerInfos", Players));
        Make.Add<IVUserManager>("IVUserManager", null, ("_playerInfo", Players[0]));
        Make.Add<IVUserActivityManager>("IVUserActivityManager", null);
        Make.Add<IVDebugManager>("IVDebugManager", null);
        Make.Add<IVScreenManager>("IVScreenManager", null);
        Make.Add<IVPopupManager>("IVPopupManager", null); // from Intro, so Back is hooked once Main is reached
    }

    /// <summary>Main: the menu's frame (its content is not in the scripts) and the version texts.</summary>
    private static void MainMenu()
    {
        Cam("Main Camera");
        Make.Add<EventSystem>("EventSystem", null);
        var canvas = Make.Add<Canvas>("MainCanvas", null).transform;
        canvas.gameObject.AddComponent<IVMainCanvas>();
        Make.Add<Canvas>("ModalWindow", null).gameObject.AddComponent<IVModalWindow>();
        Make.Add<IVVersionUI>("VersionUI", canvas, ("_mmi", Make.Text("MMIVersion", canvas)), ("_lm", Make.Text("LMVersion", canvas)),
            ("_os", Make.Text("OSVersion", canvas)), ("_App", Make.Text("AppVersion", canvas)));
    }

    /// <summary>Loading screen: title (localized), progress slider and text, performance message.</summary>
    private static void Loading()
    {
        var camera = Make.Add<Camera>("LoadingCamera", null);
        var canvas = Make.Add<Canvas>("LoadingCanvas", null).transform;
        var title = Make.Text("TitleText", canvas);
        title.gameObject.AddComponent<IVLocalizedText>();
        var slider = Make.Add<Slider>("Slider", canvas);
        Make.Add<IVLoadingSystem>("IVLoadingSystem", null, ("Camera", camera), ("LoadingText", Make.Text("LoadingText", canvas, "Loading...")),
            ("TitleText", title), ("SliderText", Make.Text("SliderText", slider.transform, "0%")), ("ErrorText", Make.Text("ErrorText", canvas)),
            ("SliderContainer", slider.gameObject), ("SampleButton", Make.Button("SampleButton", canvas)),
            ("_performanceMessage", Make.Text("PerformanceMessage", canvas, "Performance").gameObject));
    }
}
