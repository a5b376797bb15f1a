// Tests of the minimap capture tools, started by scene name as a developer would.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MinimapCaptureTests
{
    // The tools' "D:/MinimapCapture" lands under the data folder (the host's capture scenes work there).
    static string Folder => Path.Combine(Application.persistentDataPath, IVMinimapCapture.MAIN_PATH);

    /// <summary>
    /// The screen size is set before the scene starts, so the tool sees it, and then goes back to
    /// 1920 x 1080 for later tests.
    /// </summary>
    static T StartTool<T>(string scene, int size) where T : Component
    {
        EngineHost.SetScreen(size, size);
        TestHost.Start(scene, 3);
        EngineHost.SetScreen(1920, 1080);
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Ordinal order puts "_350.png" before "_350_NoFBX.png" ('.' sorts before '_') and "_NoFBX"
    /// before "_c" ('N' sorts before 'c'), which is the order the expected list uses.
    /// </summary>
    static string[] Files() => Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(f => f, System.StringComparer.Ordinal).ToArray();

    [Fact]
    public void CaptureRefusesAtOtherSizeAndWritesFourFilesOfHoleAt4096()
    {
        var tool = StartTool<IVMinimapCapture>("MinimapCapture", 2048);
        // At 2048 the capture must not start: it only logs the wrong resolution and creates no
        // folder.
        tool.Capture(tool.GetGCInfo(0), 1, 1);
        Assert.False(tool.Capturing);
        Assert.Contains("Wrong Resolution (2048x2048)", TestHost.Log.Last());
        Assert.False(Directory.Exists(Folder));

        tool = StartTool<IVMinimapCapture>("MinimapCapture", 4096);
        Assert.Equal(new[] { "Highland" }, tool.GolfCourse3DKeys);
        tool.Capture(tool.GetGCInfo(0), 1, 1);
        Assert.True(tool.Capturing);
        EngineHost.RunFor(14);
        Assert.False(tool.Capturing);
        Assert.Equal(new[] { "Highland01_minimap_0_185_350.png", "Highland01_minimap_0_185_350_NoFBX.png",
            "Highland01_minimap_0_185_350_c.png", "Highland01_minimap_0_350_100_c_NoFBX.png" }, Files());
        var png = File.ReadAllBytes(Path.Combine(Folder, Files()[0]));
        // 0x89 opens the PNG signature; bytes 16 to 23 are the big-endian width and height in the
        // IHDR chunk, and 0x00001000 is 4096.
        Assert.Equal(0x89, png[0]);
        Assert.Equal(new byte[] { 0, 0, 16, 0, 0, 0, 16, 0 }, png.Skip(16).Take(8)); // 4096 x 4096
        Assert.Equal("(45.00, 120.00, 0.00)", GameObject.Find("UniStorm Sun").transform.eulerAngles.ToString());
        Assert.Contains(TestHost.Log, l => l.StartsWith("LowerTerrain done: Course"));

        // Hole 2 alone, with a land light for each hole: hole 2's.
        var handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(IVAddressableManager.Get3DBackgroundKey("Highland"));
        EngineHost.RunFrames(1);
        var lights = new[] { new IVGame3DBackground.LandLightSetting(), new IVGame3DBackground.LandLightSetting { EulerAngles = new Vector3(30, 90, 0) } };
        // The private light list is set on the loaded background prefab through reflection, and
        // the handle is released before the second capture, which must use the second entry's
        // angles.
        typeof(IVGame3DBackground).GetField("_landLightSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(handle.Result.GetComponent<IVGame3DBackground>(), lights);
        UnityEngine.AddressableAssets.Addressables.Release(handle);
        tool.Capture(tool.GetGCInfo(0), 2, 2);
        EngineHost.RunFor(14);
        Assert.Equal("(30.00, 90.00, 0.00)", GameObject.Find("Land Light").transform.eulerAngles.ToString());
    }

    [Fact]
    public void NearPinCaptureWritesCourseAndThreeGreens()
    {
        var tool = StartTool<IVMinimapNPCapture>("MinimapNPCapture", 4096);
        tool.Capture();
        EngineHost.RunFor(5);
        Assert.False(tool.Capturing);
        var files = Files();
        // One course image and three green images, the three greens ending in "_c.png".
        Assert.Equal(4, files.Length);
        Assert.Equal(3, files.Count(f => f.EndsWith("_c.png")));
        Assert.Contains("Nearpin3D_01_minimap_0_-100_450.png", files); // the whole rough framed
    }
}
