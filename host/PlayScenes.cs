// The start: the host doing Unity's part: builds the six play scenes as their scene files would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class PlayScenes
{
    /// <summary>
    /// The single-player scenes all use the first entry of Scenes.Players; only the round hands the
    /// controller the whole list.
    /// </summary>
    static IVPlayerInfoSO P0 => Scenes.Players[0];

    /// <summary>
    /// Each scene name is bound to a builder that creates that scene's objects when the scene
    /// loads. Game and Game3D share one builder and differ only in the 3D flag.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("DrivingRange", DrivingRange);
        EngineHost.RegisterScene("DrivingRange3D", DrivingRange3D);
        EngineHost.RegisterScene("Mode_NearPin3D", NearPin3D);
        EngineHost.RegisterScene("Mode_Putting", Putting);
        EngineHost.RegisterScene("Game", () => Round(false));
        EngineHost.RegisterScene("Game3D", () => Round(true));
    }

    static void DrivingRange()
    {
        // Base creates the camera, canvases and light for every scene; the range keeps only the
        // camera.
        var (cam, _, _) = Base();
        var map = Make.Go("Map");
        // Range ground: tee near x 432, shots go toward -X (target 165.5, 10, 347).
        var ground = Ground("DrivingRange_onemesh", map.transform, 9.4f, ("rough", -60, 150, 480, 550), ("fairway", 0, 297, 460, 397));
        // The field names below must match the receiving fields exactly as they are spelled, since
        // Make.Set looks them up by name.
        var cube = Cubemap();
        var m = Machine();
        var mgr = Make.Add<IVDrivingRangeSceneManager>("IVDrivingRangeSceneManager", null, ("_stateMachine", m), ("_shotCam", cam), ("_cubemapController", cube), ("_player", P0));
        var setup = St<IVDRSetupHoleState>(m);
        var next = St<IVDRSetupNextPlayerState>(m);
        var init = St<IVDRInitializeSceneState>(m);
        S(setup, ("_nextPlayerState", next), ("_sceneManager", mgr), ("_onemesh", ground), ("_map", map));
        S(next, ("_initailizeSceneState", init), ("_player", P0));
        S(init, ("_nextPlayerState", next), ("_sceneManager", mgr), ("_cubemapController", cube), ("_shotCam", cam));
        // The machine enters the hole setup first, which hands on to the next-player state, which
        // hands on to scene initialization.
        S(m, ("_initState", setup));
    }

    static void DrivingRange3D()
    {
        var (cam, canvas, _) = Base();
        var map = Make.Go("Map");
        // Tee at the origin, shots go toward +Z (target 0, 130, 370).
        var ground = Ground("DrivingRange3D_onemesh", map.transform, 0, ("rough", -150, -50, 150, 450), ("fairway", -40, -10, 40, 420));
        var tee = Make.Go("Tee", map.transform);
        Flight(cam, canvas);
        BoundParticle();
        var m = Machine();
        Make.Add<IVDrivingRange3DSceneManager>("IVDrivingRange3DSceneManager", null, ("_stateMachine", m), ("_shotCam", cam), ("_player", P0));
        var next = St<IVDR3DSetupNextPlayerState>(m);
        var init = St<IVDR3DInitializeSceneState>(m);
        S(next, ("_initializedSceneState", init), ("_player", P0));
        S(init, ("_nextPlayerState", next), ("_tee", tee.transform), ("_shotCam", cam), ("_onemesh", ground));
        // This range has no hole-setup state, so the machine starts directly at the next-player
        // state.
        S(m, ("_initState", next));
    }

    static void Putting()
    {
        var (cam, canvas, light) = Base();
        var map = Make.Go("Map");
        // An 18 m green under the fixed ball start (94.2245, 9.368, 83.6348), fringe around it.
        var ground = Ground("Putting_onemesh", map.transform, 9.368f - IVGlobalConstants.IV_BALL_RADIUS, ("fringe", 44, 33, 144, 133), ("green", 86, 75, 104, 93));
        var cube = Cubemap();
        // The green's collider becomes the cup's ground collider. NearPin3D and the round pass
        // null here.
        Cup(cam, canvas, light, ground.transform.Find("green").GetComponent<Collider>());
        var m = Machine();
        var mgr = Make.Add<IVPuttingSceneManager>("IVPuttingSceneManager", null, ("_stateMachine", m), ("_shotCam", cam), ("_cubemapController", cube), ("_player", P0));
        var setup = St<IVPTSetHoleState>(m);
        var next = St<IVPTSetNextPlayerState>(m);
        var init = St<IVPTInitializeSceneState>(m);
        S(setup, ("_nextPlayerState", next), ("_sceneManager", mgr), ("_onemesh", ground));
        S(next, ("_initailizeSceneState", init), ("_player", P0));
        S(init, ("_nextPlayerState", next), ("_sceneManager", mgr), ("_cubemapController", cube), ("_shotCam", cam));
        S(m, ("_initState", setup));
    }

    static void NearPin3D()
    {
        var (cam, canvas, light) = Base();
        var map = Make.Go("Map");
        var cup = Cup(cam, canvas, light, null);
        // The carver and the hole state both reference the one cup controller made above.
        var carver = Make.Add<IV3DHoleCarver>("IV3DHoleCarver", null, ("_holecupController", cup));
        Flight(cam, canvas);
        BoundParticle();
        var m = Machine();
        var mgr = Make.Add<IVNearPin3DSceneManager>("IVNearPin3DSceneManager", null, ("_stateMachine", m), ("_shotCam", cam), ("_player", P0));
        var set = St<IVNP3DSetHoleState>(m);
        var next = St<IVNP3DSetupNextShotState>(m);
        var prev = St<IVNP3DSetupPrevShotState>(m);
        var putt = St<IVNP3DSetupPuttShotState>(m);
        var init = St<IVNP3DInitializeSceneState>(m);
        S(set, ("_nextPlayerState", next), ("_map", map), ("_sceneManager", mgr), ("_holecupController", cup), ("_holeCarver", carver), ("_onemeshRenderMaterial", Mat("OnemeshRender")));
        // The next, previous and putt shot states all hand back to the same initialize state with
        // the same player and manager.
        foreach (var s in new IVSceneState[] { next, prev, putt })
        {
            S(s, ("_initializedSceneState", init), ("_player", P0), ("_sceneManager", mgr));
        }
        S(init, ("_nextShotState", next), ("_puttShotState", putt), ("_prevShotState", prev), ("_sceneManager", mgr), ("_shotCam", cam));
        S(m, ("_initState", set));
    }

    /// <summary>The 18-hole round: Game (panoramas) or Game3D.</summary>
    static void Round(bool is3D)
    {
        var (cam, canvas, light) = Base();
        var cup = Cup(cam, canvas, light, null);
        // The placer, and the hole controller added below, share this one object, whose name
        // depends on the mode.
        var hac = Make.Go(is3D ? "IVHoleAsset3DController" : "IVHoleAssetController");
        var placer = hac.AddComponent<IVHolecupRandomPlacer>();
        // Both branches are typed as IVHoleAssetController, so the 3D controller must convert to
        // it.
        IVHoleAssetController hole = is3D
            ? Make.Add<IVHoleAsset3DController>(hac, ("_holecupRandomPlacer", placer), ("_holecupController", cup),
                ("_sun", Make.Add<Light>("UniStorm Sun", null)), ("_landLight", Make.Add<Light>("Land Light", null)), ("_onemeshRenderMaterial", Mat("OnemeshRender")))
            : Make.Add<IVHoleAssetController>(hac, ("_holecupRandomPlacer", placer));
        // The list constructor copies the players, so the controller holds its own list rather
        // than Scenes.Players itself.
        var pc = Make.Add<IVPlayerController>("IVPlayerController", null, ("playerInfo", new List<IVPlayerInfoSO>(Scenes.Players)), ("_shotCam", cam), ("_holeAssetController", hole));
        WinnerFrame(canvas);
        var m = Machine();
        var next = St<IVGameSetupNextPlayerState>(m);
        var end = St<IVGameEndState>(m);
        // Both branches below assign all three states, so the shared wiring that follows works for
        // either mode.
        IVSceneState setup, init, replay;
        if (is3D)
        {
            Flight(cam, canvas);
            BoundParticle();
            Make.Add<IVGame3DSceneManager>("IVGame3DSceneManager", null, ("_stateMachine", m), ("_shotCam", cam), ("_playerController", pc), ("_holeAssetController", hole));
            setup = St<IVGame3DSetupNextHoleState>(m, ("_playerController", pc), ("_holeAsset3DController", hole));
            init = St<IVGame3DInitializeSceneState>(m, ("_shotCam", cam), ("_holeAsset3DController", hole));
            replay = St<IVGame3DReplayState>(m, ("_holeAssetController", hole), ("_shotCam", cam));
        }
        else
        {
            var cube = Cubemap();
            // The 360 sphere starts inactive.
            var pano = Make.Add<IV360Controller>("IV360Controller", null, ("_sphere", Rend("Sphere360", null, false)), ("_camera", cam));
            Make.Add<IVGame2DSceneManager>("IVGame2DSceneManager", null, ("_stateMachine", m), ("_shotCam", cam), ("_playerController", pc), ("_holeAssetController", hole));
            setup = St<IVGame2DSetupNextHoleState>(m, ("_playerController", pc), ("_holeAssetController", hole), ("_cubemapController", cube));
            init = St<IVGame2DInitializSceneState>(m, ("_cubemapController", cube), ("_360Controller", pano), ("_shotCam", cam));
            replay = St<IVGame2DReplayState>(m, ("_cubemapController", cube), ("_shotCam", cam));
        }
        // The machine starts the round at the next-hole setup. That state goes on to the next
        // player, or to the end state.
        S(setup, ("_nextPalyerState", next), ("_gameEndState", end));
        S(next, ("_nextHoleState", setup), ("_intiailizedSceneState", init), ("_playerController", pc), ("_holeAssetController", hole));
        S(init, ("_nextPlayerState", next), ("_replayState", replay));
        S(replay, ("_nextPlayerState", next));
        S(m, ("_initState", setup));
    }

    // ---- parts shared by the scenes ----

    static void S(Object target, params (string, object)[] fields)
    {
        // Fields are set in the order they are given, one Make.Set call per pair.
        foreach (var (name, value) in fields)
        {
            Make.Set(target, name, value);
        }
    }

    static IVSceneStateMachine Machine() => Make.Add<IVSceneStateMachine>("IVSceneStateMachine", null);

    /// <summary>A state: a child object of the machine named as its class.</summary>
    static T St<T>(IVSceneStateMachine m, params (string, object)[] fields) where T : IVSceneState
        => Make.Add<T>(typeof(T).Name, m.transform, fields);

    /// <summary>
    /// Every material uses the Standard shader and is named after its user, so materials can be
    /// told apart by name.
    /// </summary>
    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>
    /// The renderer's object can start inactive. Its material carries the object's name.
    /// </summary>
    static MeshRenderer Rend(string name, Transform parent, bool active = true)
    {
        var r = Make.Add<MeshRenderer>(Make.Go(name, parent, active));
        r.sharedMaterial = Mat(name);
        return r;
    }

    static RectTransform Rect(Component c) => c.gameObject.AddComponent<RectTransform>();

    /// <summary>
    /// Sprites are 8×8 blank textures with a centred pivot; only the name distinguishes them.
    /// </summary>
    static Sprite Sprite(string name)
    {
        var s = UnityEngine.Sprite.Create(new Texture2D(8, 8), new UnityEngine.Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>A ground root (layer Onemesh) with flat surfaces named per the ground convention.</summary>
    static GameObject Ground(string name, Transform parent, float y, params (string n, float x0, float z0, float x1, float z1)[] parts)
    {
        var root = Make.Go(name, parent);
        root.layer = LayerMask.NameToLayer("Onemesh");
        foreach (var p in parts)
        {
            Make.Plane(p.n, root.transform, p.x0, p.z0, p.x1, p.z1, y, p.n == "green" ? "Green" : "Onemesh");
        }
        return root;
    }

    /// <summary>3D scenes: the flight camera work on the shot camera, and its mode switch.</summary>
    static void Flight(Camera cam, Canvas canvas)
    {
        // The camera work component goes on the shot camera's own object, not on a separate one.
        cam.gameObject.AddComponent<IVCameraWork3D>();
        Make.Add<IVCameraWork3DController>("IVCameraWork3DController", canvas.transform, ("_modeText", Make.Text("CameraModeText", canvas.transform)));
    }

    /// <summary>3D scenes: the ball-bounce effect (a placeholder: a duration and a start lifetime, nothing drawn) and the pool that plays it.</summary>
    static void BoundParticle()
    {
        // The start lifetime field holds a MinMaxCurve, so the float is cast to a constant curve
        // before it is assigned.
        Make.Add<ParticleSystem>("BoundParticle", null, ("m_Duration", 1f), ("m_StartLifetime", (ParticleSystem.MinMaxCurve)0.5f));
        Make.Add<IVParticleSystemManager>("IVParticleSystemManager", null);
    }

    static IVCubemapController Cubemap()
    {
        var go = Make.Go("IVCubemapController");
        // The three cube renderers are children of the controller's object and are active.
        return Make.Add<IVCubemapController>(go, ("_shotCube", Rend("ShotCube", go.transform)), ("_boundCube", Rend("BoundCube", go.transform)), ("_dgcCube", Rend("DGCCube", go.transform)));
    }

    /// <summary>EventSystem, shot camera, light, main and camera canvases with the shot UI and the debug panel.</summary>
    static (Camera cam, Canvas canvas, GameObject light) Base()
    {
        Make.Add<EventSystem>("EventSystem", null);
        var cam = Make.Add<Camera>("ShotCamera", null);
        // The MainCamera tag makes Camera.main return the shot camera.
        cam.gameObject.tag = "MainCamera";
        var light = Make.Add<Light>("Directional Light", null).gameObject;
        light.transform.eulerAngles = new Vector3(50, -30, 0);
        // The main canvas and the camera canvas are both 1920×1080. The shot UI, score board and
        // debug panel all go on the main canvas.
        var canvas = MakeCanvas("MainCanvas");
        canvas.gameObject.AddComponent<IVMainCanvas>();
        MakeCanvas("CameraCanvas").gameObject.AddComponent<IVCameraCanvas>();
        ShotUI(canvas.transform);
        ScoreBoard(canvas);
        Debugger(canvas.transform);
        return (cam, canvas, light);
    }

    static Canvas MakeCanvas(string name)
    {
        var go = Make.Go(name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        return go.AddComponent<Canvas>();
    }

    static void ShotUI(Transform canvas)
    {
        var rz = Make.Go("IVReadyZoneUI", canvas);
        var zone = Make.Go("ReadyZone", rz.transform);
        Make.Add<IVReadyZoneUI>(rz, ("_ballIconRect", Rect(Make.Image("BallIcon", zone.transform))), ("_parent", zone),
            ("_arrowImage", Make.Image("ReadyArrow", zone.transform)), ("_stick", Rect(Make.Image("Stick", zone.transform))));

        var sd = Make.Go("IVShotDoneUI", canvas);
        Make.Add<IVShotDoneUI>(sd, ("_socreText", Make.Text("ScoreText", sd.transform)), ("_backgroundImage", Make.Image("ScoreBackground", sd.transform)),
            ("_backgrounds", new[] { Sprite("bg_par"), Sprite("bg_birdie"), Sprite("bg_eagle"), Sprite("bg_over") }),
            ("_concede_text", Make.Text("ConcedeText", sd.transform, "CONCEDE")), ("_obText", Make.Text("OBText", sd.transform, "OB")), ("_hazardText", Make.Text("HazardText", sd.transform, "HAZARD")));

        var rb = Make.Go("IVRotateButton", canvas);
        var rt = rb.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(600, 100);
        Make.Add<IVRotateButton>(rb, ("_rectTransform", rt), ("_leftRect", Rect(Make.Button("RotateLeftButton", rb.transform))), ("_rightRect", Rect(Make.Button("RotateRightButton", rb.transform))));
    }

    /// <summary>The debug panel (inactive; IVDebugManager shows it in test mode): every public UI field gets its own object named as the field.</summary>
    static void Debugger(Transform canvas)
    {
        var panel = Make.Go("IVDebugger", canvas, false);
        panel.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 1080);
        var d = panel.AddComponent<IVDebugger>();
        var t = panel.transform;
        // GetFields returns only public fields, so private fields of IVDebugger stay unset.
        foreach (var f in typeof(IVDebugger).GetFields())
        {
            var type = f.FieldType;
            // When no ShotDataEnum member matches the field name (case ignored), e is left at its
            // default. The slider then takes that default member's range.
            System.Enum.TryParse(f.Name, true, out ShotDataEnum e); // slider range = the value's valid range
            // Fields of any other type are left unset, because a null result is skipped below.
            // IVShotGenerator fields are never created here.
            object v = type == typeof(ShotDataInput)
                ? new ShotDataInput { slider = Make.Add<UnityEngine.UI.Slider>(f.Name + "Slider", t, ("m_MinValue", IVShotData.GetMin(e)), ("m_MaxValue", IVShotData.GetMax(e))), input = Make.Add<TMPro.TMP_InputField>(f.Name + "Input", t), isUnvalid = Make.Image(f.Name + "Invalid", t) }
                : type == typeof(TMPro.TMP_Text) ? Make.Text(f.Name, t)
                : type == typeof(GameObject[]) ? new GameObject[0]
                : typeof(Component).IsAssignableFrom(type) && type != typeof(IVShotGenerator) ? Make.Go(f.Name, t).AddComponent(type)
                : null;
            if (v != null)
            {
                f.SetValue(d, v);
            }
        }
        var fps = Make.Go("IVDebugFrameSetter", t); // frame-rate setter on the panel
        // The frame setting slider runs from -1 to 240.
        Make.Add<IVDebugFrameSetter>(fps, ("_frameSetting", Make.Add<SlideInputField>(fps, ("_slider", Make.Add<UnityEngine.UI.Slider>("FrameSlider", fps.transform, ("m_MinValue", -1f), ("m_MaxValue", 240f))),
            ("_inputField", Make.Add<TMPro.TMP_InputField>("FrameInput", fps.transform)))));
        // IVShotLogger beside the panel (GenerateShotLogs finds it).
        Make.Go("IVShotLogger", canvas).AddComponent<IVShotLogger>();
    }

    /// <summary>The cup (box, cup mesh, the three triggers, flag projector), its controller, and the pin marker.</summary>
    static IVHolecupController Cup(Camera cam, Canvas canvas, GameObject light, Collider onemesh)
    {
        var ctl = Make.Go("IVHolecupController");
        var cup = Make.Go("Holecup", ctl.transform);
        // Every child of the cup is placed relative to this root, so the whole cup waits 100 m
        // below until it is moved.
        cup.transform.position = new Vector3(0, -100, 0); // away from the new balls until the first InitializedScene
        var box = MeshGo("HoleBox", cup.transform, 0.2f, 4, -0.12f);
        var boxCollider = box.GetComponent<MeshCollider>();
        // The box collider starts disabled.
        boxCollider.enabled = false;
        // A trigger is a sphere trigger of the given radius, placed at local height y on the cup
        // root, and carrying an IVHolecup.
        IVHolecup Trigger(string name, float radius, float y)
        {
            var go = Make.Go(name, cup.transform);
            go.transform.localPosition = new Vector3(0, y, 0);
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            return go.AddComponent<IVHolecup>();
        }
        // The concede trigger (radius 1) is handed over twice below, as _concedeCollider and as
        // _concedeInTrrigegr. The narrower triggers are HolecupTrigger (0.06) and HoleInTrigger
        // (0.03, lowered 0.07).
        var concede = Trigger("ConcedeTrigger", 1f, 0);
        // The pin body sits at the scene root, not under the cup, so it does not follow the cup's
        // position.
        var body = Make.Add<SpriteRenderer>("HolecupBody", null);
        body.sprite = Sprite("pin");
        Make.Add<IVHoleCupBody>(body.gameObject, ("_UICanvas", canvas), ("_shotCam", cam));
        return Make.Add<IVHolecupController>(ctl, ("_holecup", cup), ("_holeBox", box), ("_holecupCup", MeshGo("HolecupCup", cup.transform, 0.054f, 8, -0.1f)),
            ("_holeBoxCollider", boxCollider), ("_onemeshCollider", onemesh), ("_concedeCollider", concede.GetComponent<SphereCollider>()),
            ("_flagProjector", Make.Go("FlagProjector", cup.transform)), ("_directionalLight", light),
            ("_holecupTrrigger", Trigger("HolecupTrigger", 0.06f, 0)), ("_holeInTrrigegr", Trigger("HoleInTrigger", 0.03f, -0.07f)), ("_concedeInTrrigegr", concede));
    }

    /// <summary>An open tube (n sides, radius r, top at 0, bottom at y) with mesh, renderer and collider.</summary>
    static GameObject MeshGo(string name, Transform parent, float r, int n, float y)
    {
        // Indices 0..n-1 form the top ring at y 0 and indices n..2n-1 form the bottom ring at y.
        // With n = 4 that gives 8 vertices and 24 triangle indices.
        var v = new Vector3[2 * n];
        var tris = new List<int>();
        for (int i = 0; i < n; i++)
        {
            float a = i * Mathf.PI * 2 / n;
            v[i] = new Vector3(r * Mathf.Cos(a), 0, r * Mathf.Sin(a));
            v[i + n] = new Vector3(v[i].x, y, v[i].z);
            // The last side wraps back to vertex 0, which closes the ring. There are no caps, so
            // the tube stays open.
            int j = (i + 1) % n;
            tris.AddRange(new[] { i, i + n, j, j, i + n, j + n });
        }
        // The uv array must be as long as the vertex array; its values are all zero.
        var mesh = new Mesh { vertices = v, uv = new Vector2[2 * n], triangles = tris.ToArray() };
        mesh.name = name;
        var go = Make.Go(name, parent);
        go.transform.localPosition = Vector3.zero; // at the cup root, which waits at y -100
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
        go.AddComponent<MeshCollider>().sharedMesh = mesh;
        return go;
    }

    static void ScoreBoard(Canvas canvas)
    {
        // The board starts inactive.
        var sb = Make.Go("IVScoreBoard", canvas.transform, false);
        IVScoreBoard.ScoreboardItem Row(string n)
        {
            var row = Make.Go(n, sb.transform);
            TMPro.TMP_Text T(string s) => Make.Text(n + s, row.transform);
            return new IVScoreBoard.ScoreboardItem
            {
                colorImage = Make.Image(n + "Color", row.transform), playerGameObject = row, name = T("Name"),
                scoreList = Enumerable.Range(1, IVPlayerInfoSO.HOLE_COUNT).Select(i => T("Hole" + i)).ToList(), subtotal = new List<TMPro.TMP_Text> { T("Out"), T("In") },
                total = T("Total"), points = T("Points"), rankingText = T("Rank"),
            };
        }
        // There are always four player rows, however many players exist.
        Make.Add<IVScoreBoard>(sb, ("_courseName", Make.Text("CourseName", sb.transform)), ("_parInfo", Row("Par")),
            ("_playerList", Enumerable.Range(1, 4).Select(i => Row("Player" + i)).ToList()), ("_playerSO", Scenes.Players.ToArray()));
    }

    static void WinnerFrame(Canvas canvas)
    {
        var w = Make.Go("IVWinnerFrame", canvas.transform, false);
        var atlas = new UnityEngine.U2D.SpriteAtlas(); // profile emoji sprites "emoji_1".."emoji_4"
        atlas.Add(Enumerable.Range(1, 4).Select(i => Sprite("emoji_" + i)).ToArray());
        Make.Add<IVWinnerFrame>(w, ("ProfileImage", Make.Image("ProfileImage", w.transform)), ("ProfileColorCircle", Make.Image("ProfileColorCircle", w.transform)),
            ("PlayerNameText", Make.Text("PlayerNameText", w.transform)), ("ScoreText", Make.Text("WinnerScoreText", w.transform)),
            ("_profileAtalas", atlas));
    }
}
