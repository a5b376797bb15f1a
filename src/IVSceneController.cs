/*
 * Maps scene enum values to scene names, tracks the current scene in a static property and
 * broadcasts each change to listeners. ChangeSceneTo loads the intro and main scenes directly and
 * sends every other listed scene through "LoadingScene". The real scene is then added through
 * LoadCurrentSceneAsync. Listener calls are ignored while Quitting is set. Restart destroys
 * objects outside any built scene and returns to the intro.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class IVSceneController : SingletonMonoBehaviour<IVSceneController>
{
    private readonly Dictionary<IVSceneEnum, string> _sceneDic = new Dictionary<IVSceneEnum, string>
    {
        { IVSceneEnum.INTRO_SCENE, "Intro" },
        { IVSceneEnum.MAIN_SCENE, "Main" },
        { IVSceneEnum.DRIVINGRANGES_SCENE, "DrivingRange" },
        { IVSceneEnum.DRIVINGRANGES3D_SCENE, "DrivingRange3D" },
        { IVSceneEnum.NEARPIN3D_SCENE, "Mode_NearPin3D" },
        { IVSceneEnum.PUTTINGPRACTICE_SCENE, "Mode_Putting" },
        { IVSceneEnum.GAME_SCENE, "Game" },
        { IVSceneEnum.GAME3D_SCENE, "Game3D" },
        { IVSceneEnum.MULTI_SCENE, "Multi" },
    };

    private readonly UnityEvent<IVSceneEnum> _sceneChanged = new UnityEvent<IVSceneEnum>();
    
    public static IVSceneEnum CurrentScene { get; private set; }
    /// <summary>
    /// Covers GAME_SCENE and GAME3D_SCENE only; Is3DScene covers the three 3D scenes.
    /// </summary>
    public static bool IsAnyGameScene => CurrentScene == IVSceneEnum.GAME_SCENE || CurrentScene == IVSceneEnum.GAME3D_SCENE;
    public static bool Is3DScene => CurrentScene == IVSceneEnum.GAME3D_SCENE || CurrentScene == IVSceneEnum.DRIVINGRANGES3D_SCENE || CurrentScene == IVSceneEnum.NEARPIN3D_SCENE;

    public static void AddListener(UnityAction<IVSceneEnum> action)
    {
        if (Quitting) { return; }
        Instance._sceneChanged.AddListener(action);
    }

    public static void RemoveListener(UnityAction<IVSceneEnum> action)
    {
        if (Quitting) { return; }
        Instance._sceneChanged.RemoveListener(action);
    }

    public static void RaiseEvent(IVSceneEnum sceneEnum)
    {
        if (Quitting) { return; }
        Instance._sceneChanged.Invoke(sceneEnum);
    }

    public static void ChangeSceneTo(IVSceneEnum scene)
    {
        // If Instance is null or the enum has no entry, no scene loads and CurrentScene keeps its
        // old value. The event and crash metadata below still fire with that old value.
        if (Instance != null && Instance._sceneDic.TryGetValue(scene, out var targetScene))
        {
            // CurrentScene is set before loading so the loading scene can read it and load the
            // real scene additively through LoadCurrentSceneAsync.
            CurrentScene = scene;

            switch (scene)
            {
                // 백그라운드로 두는 씬인 경우
                case IVSceneEnum.INTRO_SCENE:
                case IVSceneEnum.MAIN_SCENE:
                    SceneManager.LoadScene(targetScene);
                    break;
                // 로딩 필수인 경우
                case IVSceneEnum.DRIVINGRANGES_SCENE:
                case IVSceneEnum.DRIVINGRANGES3D_SCENE:
                case IVSceneEnum.NEARPIN3D_SCENE:
                case IVSceneEnum.PUTTINGPRACTICE_SCENE:
                case IVSceneEnum.GAME_SCENE:
                case IVSceneEnum.GAME3D_SCENE:
                case IVSceneEnum.MULTI_SCENE:
                    SceneManager.LoadScene("LoadingScene");
                    break;
            }            
        }

        // Listeners hear about the change during this call, before the new scene has finished
        // loading.
        RaiseEvent(CurrentScene);

        IVCrashReporter.SetMetaData(IVCrashReporter.MetaDataKey.Scene, CurrentScene.ToString());
    }

    public static AsyncOperation LoadSceneAsync(IVSceneEnum scene)
    {
        // Loads additively, so the loading scene stays loaded alongside it. An enum missing from
        // _sceneDic throws here.
        return SceneManager.LoadSceneAsync(Instance._sceneDic[scene], LoadSceneMode.Additive);
    }

    public static AsyncOperation LoadCurrentSceneAsync()
    {
        return LoadSceneAsync(CurrentScene);
    }

    public void Restart()
    {
        var allObjects = FindObjectsOfType<GameObject>();
    
        foreach (var obj in allObjects)
        {
            // Objects moved by DontDestroyOnLoad live in a scene whose buildIndex is -1, so this
            // removes persistent objects before the intro reloads.
            if (obj.scene.buildIndex == -1)
            {
                Destroy(obj);
            }
        }

        ChangeSceneTo(IVSceneEnum.INTRO_SCENE);
    }

    // GCMode 3D가 추가되면서, Scene 설정도 변경 필요함
    public static void CheckGameMode()
    {
        // Only sets CurrentScene from the course's game mode, without loading or raising the
        // event; a later LoadCurrentSceneAsync picks it up. Any other mode leaves CurrentScene
        // unchanged.
        GolfCourseInfo currentGCInfo = IVGolfCourseManager.Instance.CurrentGCInfo;
        if (currentGCInfo == null)
        {
            return;
        }
        else
        {
            if (currentGCInfo.gameMode == GolfCourseInfo.GameMode.MODE_2D)
            {
                CurrentScene = IVSceneEnum.GAME_SCENE;
               
            }
            else if (currentGCInfo.gameMode == GolfCourseInfo.GameMode.MODE_3D)
            {
                CurrentScene = IVSceneEnum.GAME3D_SCENE;               
            }
        }
    }
}
