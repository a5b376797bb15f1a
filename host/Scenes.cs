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
            player.color = new[] { Color.red, new Color(0, 0.5f, 1), new Color(0, 0.8f, 0.2f), Color.yellow }[i - 1]; // each player's own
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

    /// <summary>Main: the menu's frame with a panel of the menu's controls (the menu's screens are not in the scripts) and the version texts.</summary>
    private static void MainMenu()
    {
        Cam("Main Camera");
        Make.Add<EventSystem>("EventSystem", null);
        var canvas = Make.Add<Canvas>("MainCanvas", null).transform;
        canvas.gameObject.AddComponent<IVMainCanvas>();
        MenuPanel(canvas);
        Make.Add<Canvas>("ModalWindow", null).gameObject.AddComponent<IVModalWindow>();
        Make.Add<IVVersionUI>("VersionUI", canvas, ("_mmi", Make.Text("MMIVersion", canvas)), ("_lm", Make.Text("LMVersion", canvas)),
            ("_os", Make.Text("OSVersion", canvas)), ("_App", Make.Text("AppVersion", canvas)));
    }

    /// <summary>Main's menu panel: a list of buttons, each with one hover/select animation named as it, two option
    /// toggles and two contents items. The screens that act on a choice are not in the scripts: the chosen option is logged.</summary>
    private static void MenuPanel(Transform canvas)
    {
        var panel = Make.Go("MenuPanel", canvas);
        panel.AddComponent<IVActiveTracker>();
        var list = Make.Go("MenuList", panel.transform);
        list.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 300); // three items in view
        list.AddComponent<IVMouseScrollHelper>();
        var content = Make.Go("Content", list.transform).AddComponent<RectTransform>();
        Make.Add<IVScrollRectHelper>(content.gameObject, ("_targetRect", content));
        void Item<T>(System.Func<GameObject, (string, object)[]> fields) where T : Component
        {
            var item = Make.Go(typeof(T).Name, content);
            item.AddComponent<RectTransform>();
            item.AddComponent<Button>();
            item.AddComponent<IVScrollViewItem>();
            Make.Add<T>(item, fields(item));
        }
        Item<IVCanvasGroupAnim>(i => new[] { ("_canvasGroup", (object)new[] { i.AddComponent<CanvasGroup>() }) });
        Item<IVFontGlowAnim>(i => new[] { ("_texts", (object)new[] { Make.Text(i.name + "Label", i.transform, i.name) }) });
        Item<IVImageColorAnim>(i => new[] { ("_images", (object)new[] { i.AddComponent<Image>() }) });
        Item<IVImageGlowAnim>(i => new[] { ("_images", (object)new[] { i.AddComponent<Image>() }) });
        Item<IVImageChangeAnim>(i => new[] { ("_baseImages", (object)new[] { Make.Image(i.name + "Base", i.transform) }),
            ("_glowImages", (object)new[] { Make.Image(i.name + "Glow", i.transform) }) });
        Item<IVImageScaleUpAnim>(i => new[] { ("_images", (object)new[] { i.AddComponent<Image>() }) });

        var options = Make.Add<ToggleGroup>("OptionGroup", panel.transform);
        foreach (var (name, title, on) in new[] { ("OptionToggle1", "Option 1", true), ("OptionToggle2", "Option 2", false) })
        {
            var toggle = Make.Add<Toggle>(name, options.transform);
            Make.Add<IVSelectOptionRadioToggle>(toggle.gameObject, ("_title", Make.Text(name + "Title", toggle.transform).gameObject.AddComponent<IVLocalizedText>()),
                ("_toggle", toggle)).Set(title, on, options, () => { if (toggle.isOn) Debug.Log("Option chosen: " + title); });
        }
        var contents = Make.Add<ToggleGroup>("ContentsGroup", panel.transform);
        for (int i = 1; i <= 2; i++)
        {
            var toggle = Make.Add<Toggle>("ContentsItem" + i, contents.transform);
            Make.Add<IVSelectContentsItem>(toggle.gameObject, ("_toggle", toggle), ("_titleText", Make.Text("ContentsItem" + i + "Title", toggle.transform))).Set("Contents " + i, contents);
        }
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
