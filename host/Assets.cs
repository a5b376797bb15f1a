// The start (host doing Unity's part): project layers and the assets Unity would have imported:
// data files, blank textures and placeholder prefabs (flat ground meshes) under the keys the game loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Assets
{
    private static string DataPath => Path.Combine(AppContext.BaseDirectory, "Data");

    public static void RegisterAll()
    {
        string[] layers = { "Ball", "Onemesh", "Green", "Ignore Onemesh", "Grid" };
        for (int i = 0; i < layers.Length; i++)
        {
            EngineHost.DefineLayer(8 + i, layers[i]);
        }
        EngineHost.AsAsset(() =>
        {
            RegisterData();
            RegisterNearPin();
            var boat = Make.Go("DrivingRange_Boat");
            boat.AddComponent<MeshFilter>();
            boat.AddComponent<MeshRenderer>().sharedMaterial = Mat("Boat");
            EngineHost.RegisterAddressable("drivingranges_boat", boat);
            RegisterPopups();
        });
        WriteMapImages();
    }

    #region Data files
    /// <summary>Each file of Data/ under its name: TextAsset, or the ScriptableObject(s) the game loads.</summary>
    private static void RegisterData()
    {
        foreach (var file in Directory.GetFiles(DataPath))
        {
            string key = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file);
            object asset;
            if (key == "golf_course_info_datas")
            {
                var info = Populate<IVGolfCourseInfoSO>(text);
                foreach (var course in info.golfCourseInfoDatas)
                {
                    RegisterCourse(course);
                }
                asset = info;
            }
            else if (key == "club_infos")
            {
                asset = JArray.Parse(text).Select(j => Populate<IVClubInfoSO>(j.ToString())).ToList();
            }
            else
            {
                asset = new TextAsset(text);
            }
            if (asset is UnityEngine.Object o)
            {
                o.name = key;
            }
            EngineHost.RegisterAddressable(key, asset);
            if (key.EndsWith("_ImageList"))
            {
                foreach (var line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                {
                    Texture(line);
                }
            }
        }
        Texture("Assets/AssetData/maps/dr/dr_4608_3072_0_436.6171_11.0335_347_m");
        Texture("skybox_texture");
    }

    private static T Populate<T>(string json) where T : ScriptableObject
    {
        var so = ScriptableObject.CreateInstance<T>();
        JsonConvert.PopulateObject(json, so);
        return so;
    }

    private static void Texture(string key)
    {
        EngineHost.RegisterAddressable(key, new Texture2D(8, 4) { name = key });
    }

    /// <summary>Blank PNGs for every image the map CDN's hole files name (not shipped).</summary>
    private static void WriteMapImages()
    {
        var cdn = Path.Combine(DataPath, "MapCDN");
        if (!Directory.Exists(cdn))
        {
            return;
        }
        byte[] png = null;
        foreach (var file in Directory.GetFiles(cdn, "hole*.json", SearchOption.AllDirectories))
        {
            foreach (var spot in JObject.Parse(File.ReadAllText(file))["spots"])
            {
                var path = Path.Combine(cdn, (string)spot["image"]);
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, png ??= new Texture2D(8, 4).EncodeToPNG());
                }
            }
        }
    }
    #endregion

    #region Courses
    /// <summary>Per hole key ("lakeside01"): ground, info and centre points (3D: also the course meshes),
    /// laid out along +Z with the cup at the par's length; 3D: the background too.</summary>
    private static void RegisterCourse(GolfCourseInfo info)
    {
        bool is3D = info.gameMode == GolfCourseInfo.GameMode.MODE_3D;
        for (int h = 1; h <= info.holes; h++)
        {
            string name = $"{info.key}{h:00}";
            int par = info.pars != null && info.pars.Length >= h ? info.pars[h - 1] : 4;
            float length = par <= 3 ? 150 : par == 4 ? 350 : 480;
            var assets = new List<GameObject> { Ground(name + "_onemesh", length), HoleInfo(name + "_info", length), CenterPoints(name + "_centerpoint", length) };
            if (is3D)
            {
                assets.Add(Course3D(name + "_Course", h, length));
            }
            EngineHost.RegisterAddressable(name.ToLower(), assets);
        }
        if (is3D)
        {
            EngineHost.RegisterAddressable(IVAddressableManager.Get3DBackgroundKey(info.key), Background(info.key + "01_Background"));
        }
    }

    /// <summary>Ground per the field checker's naming: surfaces are children with colliders.</summary>
    private static GameObject Ground(string name, float length)
    {
        var ground = Quad(name, null, -100, -20, 100, length + 40, "Onemesh");
        var t = ground.transform;
        Quad("rough", t, -60, -20, 60, length + 40, "Onemesh");
        Quad("fairway", t, -20, 40, 20, length - 15, "Onemesh");
        Quad("water", t, 60, 40, 90, Math.Max(60, length - 40), "Onemesh");
        Quad("fringe", t, -15, length - 15, 15, length + 15, "Onemesh");
        Quad("green", t, -9, length - 9, 9, length + 9, "Green", 12); // under 10 m: the debug G key finds fringe near any cup
        return ground;
    }

    /// <summary>Tee (Kids, Lady, Front, Back), Hole, par3Tee and the hazard's escape point: four children.</summary>
    private static GameObject HoleInfo(string name, float length)
    {
        var info = Make.Go(name);
        var tee = Make.Go("Tee", info.transform);
        Point("Kids", tee, 0, 30);
        Point("Lady", tee, 0, 20);
        Point("Front", tee, 0, 10);
        Point("Back", tee, 0, 0);
        Point("Hole", info, 0, length);
        Point("par3Tee", info, 0, length - 150);
        Point("Hazard_Escape", info, 55, length / 2).tag = "Hazard_Escape";
        return info;
    }

    private static GameObject CenterPoints(string name, float length)
    {
        var points = Make.Go(name);
        for (int i = 0; i < 3; i++)
        {
            Point("Center" + i, points, 0, length * i / 2);
        }
        return points;
    }

    /// <summary>The 3D hole's look: IVGame3DCourse over meshes named holeNN_green, _greenfringe, _fairway,
    /// _semirough and the minimap's hole99_deeprough, each with its own material.</summary>
    private static GameObject Course3D(string name, int hole, float length)
    {
        var root = Make.Go(name);
        var course = Make.Go("Course", root.transform);
        var t = course.transform;
        string prefix = $"hole{hole:00}_";
        Quad(prefix + "green", t, -9, length - 9, 9, length + 9, null, 12);
        Quad(prefix + "greenfringe", t, -15, length - 15, 15, length + 15);
        Quad(prefix + "fairway", t, -20, 40, 20, length - 15);
        Quad(prefix + "semirough", t, -60, -20, 60, length + 40);
        Quad("hole99_deeprough", t, -100, -20, 100, length + 40);
        Make.Add<IVGame3DCourse>(root, ("_course", course));
        return root;
    }

    /// <summary>Terrain, foliage terrain and the vegetation (one child per tree id).</summary>
    private static GameObject Background(string name)
    {
        var background = Make.Go(name);
        var t = background.transform;
        var vsp = Make.Go("VSP", t);
        var trees = File.ReadAllText(Path.Combine(DataPath, "tree_datas.json"));
        foreach (var tree in JArray.Parse(trees))
        {
            Make.Go((string)tree["id"], vsp.transform).AddComponent<MeshRenderer>().sharedMaterial = Mat((string)tree["id"]);
        }
        Make.Add<IVGame3DBackground>(background, ("_terrain", Make.Add<Terrain>("Terrain", t)), ("_terrainFoliage", Make.Add<Terrain>("TerrainFoliage", t)), ("_vsp", vsp));
        return background;
    }

    /// <summary>Near-pin ground: three greens in front of a start tee, the greens also under "GroundCourse".</summary>
    private static void RegisterNearPin()
    {
        var root = Make.Go("Nearpin3D");
        var ground = Quad("Nearpin3D_onemesh", root.transform, -250, -300, 250, 100, "Onemesh").transform;
        Quad("rough", ground, -250, -300, 250, 100, "Onemesh");
        Quad("fairway", ground, -30, -240, 30, -15, "Onemesh");
        Point("StartTee", root, 0, -230);
        var course = Make.Go("GroundCourse", root.transform).transform;
        var green = Mat("NearpinGreen");
        var centers = new[] { new Vector2(0, 0), new Vector2(-35, 10), new Vector2(35, -5) };
        for (int i = 0; i < centers.Length; i++)
        {
            var c = centers[i];
            Quad($"fringe{i + 1}", ground, c.x - 13.5f, c.y - 13.5f, c.x + 13.5f, c.y + 13.5f, "Onemesh");
            Quad($"green{i + 1}", ground, c.x - 12, c.y - 12, c.x + 12, c.y + 12, "Green", 12);
            Quad($"fringe{i + 1}", course, c.x - 13.5f, c.y - 13.5f, c.x + 13.5f, c.y + 13.5f);
            Quad($"green{i + 1}", course, c.x - 12, c.y - 12, c.x + 12, c.y + 12, null, 12).GetComponent<MeshRenderer>().sharedMaterial = green;
        }
        // The capture frames the rough by its corners, which count within 300 of its centre.
        Quad("Spline__Hole01-path4387_Rough", course, -200, -300, 200, 100).GetComponent<MeshCollider>().enabled = false;
        EngineHost.RegisterAddressable("nearpin3d", root);
    }
    #endregion

    #region Popups
    private static void RegisterPopups()
    {
        var error = Make.Go("IVErrorPopup", null, false); // popups are shown (activated) by Show
        var t = error.transform;
        Make.Add<IVErrorPopup>(error, ("_messageText", Make.Text("MessageText", t)), ("_retryButton", Make.Button("RetryButton", t)), ("_quitButton", Make.Button("QuitButton", t)));
        EngineHost.RegisterResource("Popup/IVErrorPopup", error);
        var waiting = Make.Go("IVWaitingPopup", null, false);
        waiting.AddComponent<IVBasePopup<bool>>();
        EngineHost.RegisterResource("Popup/IVWaitingPopup", waiting);
    }
    #endregion

    #region Placeholder art
    private static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>A marker (no collider) at (x, 0, z).</summary>
    private static GameObject Point(string name, GameObject parent, float x, float z)
    {
        var go = Make.Go(name, parent.transform);
        go.transform.position = new Vector3(x, 0, z);
        return go;
    }

    /// <summary>A flat rectangle at y = 0 split into cells x cells quads (vertices matter for
    /// green distances), with its own material and a MeshCollider.</summary>
    private static GameObject Quad(string name, Transform parent, float x0, float z0, float x1, float z1, string layer = null, int cells = 1)
    {
        var vertices = new List<Vector3>();
        var uv = new List<Vector2>();
        var triangles = new List<int>();
        for (int i = 0; i <= cells; i++)
        {
            for (int j = 0; j <= cells; j++)
            {
                vertices.Add(new Vector3(x0 + (x1 - x0) * i / cells, 0, z0 + (z1 - z0) * j / cells));
                uv.Add(new Vector2((float)i / cells, (float)j / cells));
                if (i < cells && j < cells)
                {
                    int a = i * (cells + 1) + j, b = a + cells + 1;
                    triangles.AddRange(new[] { a, a + 1, b + 1, a, b + 1, b });
                }
            }
        }
        var mesh = new Mesh { vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
        mesh.name = name;
        var go = Make.Go(name, parent);
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
        go.AddComponent<MeshCollider>().sharedMesh = mesh;
        if (layer != null)
        {
            go.layer = LayerMask.NameToLayer(layer);
        }
        return go;
    }
    #endregion
}
