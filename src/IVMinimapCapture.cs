/*
 * Loads golf course data and per-hole 3D assets through Addressables, frames a top-down
 * orthographic camera over each hole, and saves screen captures as PNG files. Start begins the
 * course-info load and turns the camera straight down. Show or Capture then stores the chosen
 * course and starts LoadAssets together with a second coroutine that polls the shared _state until
 * it becomes ASSET_LOADED or FAIL. MoveAndCapture then walks the loaded holes in order, placing
 * trees and lights, capturing each hole with and without its course object, and saving whole-hole
 * and green framings. While a capture run is active, the Capturing flag makes both Show and
 * Capture return without doing anything.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class IVMinimapCapture : MonoBehaviour
{
    /// <summary>
    /// Folder that receives every PNG written by SaveTextureToPng; it is created on the first save
    /// if it is missing.
    /// </summary>
    public const string MAIN_PATH = @"D:/MinimapCapture";
    /// <summary>
    /// Capture refuses to start unless the screen size read at construction matches this exactly.
    /// </summary>
    public readonly Vector2Int MiniMap_Resolution = new Vector2Int(4096, 4096);

    /// <summary>
    /// Shared progress value. MoveAndCapture and MoveCenterPos(bool) poll it: ASSET_LOADED lets
    /// them continue and FAIL makes them stop quietly.
    /// </summary>
    public enum AssetState
    {
        NONE = 0,
        FAIL,
        COURSE_INFO_LOADING,
        COURSE_INFO_LOADED,
        ASSET_LOADING,
        ASSET_LOADED,
    }

    /// <summary>
    /// The field initializer reads the screen size once, when the component is constructed, so a
    /// later resolution change reaches neither CheckResolution nor the screenshot size.
    /// </summary>
    private Vector2Int _resolution = new Vector2Int(Screen.width, Screen.height);
    private AssetState _state;
    private AsyncOperationHandle<GameObject> _backgroundHandle;
    /// <summary>
    /// Holds one handle per hole in the requested range; index i stands for hole start + i, and
    /// _courses and _infos use the same indexing.
    /// </summary>
    private AsyncOperationHandle<IList<GameObject>>[] _courseHandle;
    private IVGame3DBackground _background;
    private IVGame3DCourse[] _courses;
    private GameObject[] _infos;

    public AssetState State => _state;


    /// <summary>
    /// Holds only valid MODE_3D entries, keyed by the course key string; _golfCourse3DKeys keeps
    /// the same keys in load order so an index can be used.
    /// </summary>
    Dictionary<string, GolfCourseInfo> _golfCourseInfos;
    List<string>                       _golfCourse3DKeys;
    public List<string>                GolfCourse3DKeys => _golfCourse3DKeys;
    public bool                        Capturing { get; private set; }
    GolfCourseInfo                     CurrentGCInfo {  get; set; }

    public string[] TreeIds { set; get; }

    Camera    _cam;
    Transform _camTR;
    Light     _sun;
    Light     _landLight;

    /// <summary>
    /// Finds the two lights by scene object name; if either object is missing, Find returns null
    /// and the GetComponent call throws.
    /// </summary>
    void Awake()
    {
        _state = AssetState.NONE;
        Capturing = false;

        _golfCourseInfos = new Dictionary<string, GolfCourseInfo>();
        _golfCourse3DKeys = new List<string>();

        _sun = GameObject.Find("UniStorm Sun").GetComponent<Light>();
        _landLight = GameObject.Find("Land Light").GetComponent<Light>();

    }


    /// <summary>
    /// Starts the info load first, then makes the camera orthographic, looking straight down from
    /// height 400 with size 300; CourseSetting and the framing methods change the height and size
    /// later.
    /// </summary>
    void Start()
    {
        StartCoroutine(LoadCourseInfo());

        _camTR = transform;
        _camTR.position = new Vector3(_camTR.position.x, 400f, _camTR.position.z);
        _camTR.eulerAngles = new Vector3(90f, 0f, 0f);
        _cam = GetComponent<Camera>();
        _cam.orthographic = true;
        _cam.orthographicSize = 300;


    }

    /// <summary>
    /// For example, a 1920x1080 screen fails this check, and the log names 4096x4096 as the size to
    /// use.
    /// </summary>
    bool CheckResolution()
    {
        int x = _resolution.x;
        int y = _resolution.y;
        if (new Vector2Int(x, y) != MiniMap_Resolution)
        {
            Debug.LogError($"Wrong Resolution ({x}x{y})\n" +
                           $"Change the resolution to {MiniMap_Resolution.x}x{MiniMap_Resolution.y}");
            return false;
        }
        return true;
    }

    /// <summary>
    /// index selects from _golfCourse3DKeys, so it must be in 0..Count-1 or the list indexer
    /// throws; every listed key was added to the dictionary at the same time.
    /// </summary>
    public GolfCourseInfo GetGCInfo(int index)
    {
        if (_golfCourseInfos.TryGetValue(_golfCourse3DKeys[index], out var cur))
            return cur;
        return null;
    }

    /// <summary>
    /// Preview path: loads only hole start and frames it without saving anything or setting
    /// Capturing. isGreen selects the green framing instead of the whole-hole framing.
    /// </summary>
    public void Show(GolfCourseInfo gcInfo, int start, bool isGreen = false)
    {
        if (Capturing)
            return;

        CurrentGCInfo = gcInfo;
        _state = AssetState.COURSE_INFO_LOADED;
        StartCoroutine(LoadAssets(start, start));
        StartCoroutine(MoveCenterPos(isGreen));
    }
    /// <summary>
    /// Loads holes start through end inclusive, so start 3 and end 5 give three holes; end must not
    /// be below start.
    /// </summary>
    public void Capture(GolfCourseInfo gcInfo, int start, int end)
    {
        if (!CheckResolution() ||
            Capturing)
            return;

        CurrentGCInfo = gcInfo;
        Capturing = true;
        _state = AssetState.COURSE_INFO_LOADED;
        // LoadAssets is started before MoveAndCapture, and StartCoroutine runs it up to its first
        // yield, so _state is already ASSET_LOADING when the waiting coroutine first checks it.
        StartCoroutine(LoadAssets(start, end));
        StartCoroutine(MoveAndCapture(start));

    }

    /// <summary>
    /// Runs the course-info load and the skybox texture load side by side and ends only after both.
    /// The skybox material is copied with Instantiate before its texture is set, so the original
    /// material asset is not changed.
    /// </summary>
    IEnumerator LoadCourseInfo()
    {
        var key = "golf_course_info_datas";
        _state = AssetState.COURSE_INFO_LOADING;

        var handle = Addressables.LoadAssetAsync<IVGolfCourseInfoSO>(key);
        bool done = false;

        StartCoroutine(SingletonMonoBehaviour<IVAddressableManager>
                        .Instance.LoadAssetAsync<Texture>("skybox_texture", false,
                                                          (texture) =>
                                                          {
                                                              RenderSettings.skybox = Instantiate(RenderSettings.skybox);
                                                              RenderSettings.skybox.SetTexture("_Tex", texture);
                                                              done = true;
                                                          }, null));

        yield return handle;
        // The handle wait alone does not cover the skybox load; this loop holds the coroutine
        // until the skybox callback has set done.
        while (!done)
            yield return null;



        if (handle.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.LogError($"Course Info Load Fail");
            _state = AssetState.FAIL;
        }
        else
        {
            var datas = handle.Result.golfCourseInfoDatas;
            foreach (var gcInfo in datas)
            {
                // Entries that are not valid, or not 3D mode, are skipped and are never offered
                // through GetGCInfo.
                if (!gcInfo.isValid ||
                    gcInfo.gameMode != GolfCourseInfo.GameMode.MODE_3D)
                    continue;

                key = gcInfo.key.ToString();
                // key is reused here; a duplicate course key makes Dictionary.Add throw, which
                // ends the coroutine before _state reaches COURSE_INFO_LOADED.
                _golfCourseInfos.Add(key, gcInfo);
                _golfCourse3DKeys.Add(key);
            }
            _state = AssetState.COURSE_INFO_LOADED;
        }
    }

    /// <summary>
    /// Releases the previous load, then requests the background and one key per hole in parallel,
    /// waits for all of them, and instantiates the results. A key is the lowercase course key plus
    /// a two-digit hole number, so course "ab" with hole 3 gives "ab03"; the background always uses
    /// "01".
    /// </summary>
    IEnumerator LoadAssets(int start, int end)
    {

        HandleRelease();

        int completedCount = 0;

        _backgroundHandle = Addressables.LoadAssetAsync<GameObject>($"{CurrentGCInfo.key.ToLower()}01_background");
        _courseHandle = new AsyncOperationHandle<IList<GameObject>>[end - start + 1];
        _state = AssetState.ASSET_LOADING;

        for (int i = 0; i < _courseHandle.Length; ++i)
        {
            var key = $"{CurrentGCInfo.key.ToLower()}{start + i:00}";
            _courseHandle[i] = Addressables.LoadAssetsAsync<GameObject>(key, res => { });
            // Completed fires on failure as well as on success, so completedCount always reaches
            // the array length and the WaitUntil below can finish.
            _courseHandle[i].Completed += res => { ++completedCount; };
        }

        yield return _backgroundHandle;
        yield return new WaitUntil(() => completedCount == _courseHandle.Length);

        if (_backgroundHandle.Status == AsyncOperationStatus.Succeeded)
        {
            var background = Instantiate(_backgroundHandle.Result).GetComponent<IVGame3DBackground>();
            background.name = _backgroundHandle.Result.name;
            _background = background;
            _background.Init();
        }
        else
        {
            Debug.LogError($"Background Load Fail\n{_backgroundHandle.OperationException}");
            _state = AssetState.FAIL;
            yield break;
        }

        // An entry stays null when the loaded set has no object named exactly key + two-digit hole
        // + "_Course" or "_info". Here the name uses the course key with its original case, while
        // the load key was lowercased.
        _courses = new IVGame3DCourse[_courseHandle.Length];
        _infos = new GameObject[_courseHandle.Length];
        for (int i = 0; i < _courseHandle.Length; ++i)
        {
            if (_courseHandle[i].Status == AsyncOperationStatus.Succeeded)
            {
                foreach (var go in _courseHandle[i].Result)
                {

                    if (go.name == $"{CurrentGCInfo.key}{start + i:00}_Course")
                    {
                        var course = Instantiate(go).GetComponent<IVGame3DCourse>();
                        course.name = go.name;
                        // The hole is instantiated inactive; CourseSetting activates it when it is
                        // framed.
                        course.gameObject.SetActive(false);
                        _courses[i] = course;
                    }
                    else if (go.name == $"{CurrentGCInfo.key}{start + i:00}_info")
                    {
                        var info = Instantiate(go);
                        info.name = go.name;
                        info.gameObject.SetActive(false);
                        _infos[i] = info;
                    }
                }
            }
            else
            {
                Debug.LogError($"Course Load Fail\n{_courseHandle[i].OperationException}");
                _state = AssetState.FAIL;
                yield break;
            }
        }

        _state = AssetState.ASSET_LOADED;
    }

    /// <summary>
    /// For each hole: sets up the course, trees and land light, takes the two shots without the
    /// course, lowers the terrain under the course, waits for the background's SettingDone, then
    /// saves a whole-hole shot and a green shot and deactivates the hole.
    /// </summary>
    IEnumerator MoveAndCapture(int start)
    {
        while (true)
        {
            if (_state == AssetState.ASSET_LOADED)
                break;
            else if (_state == AssetState.FAIL)
                yield break;

            yield return null;
        }

        var key = CurrentGCInfo.key.Split('/', System.StringSplitOptions.None)[0];

        Transform green = null;
        MeshCollider courseMesh = null;

        // The sun angle is set once per course; the land light is set per hole from the
        // background's settings.
        _sun.transform.eulerAngles = CurrentGCInfo.lightRotation;
        for (int i = 0; i < _courses.Length; ++i)
        {
            // green and courseMesh are assigned only when a matching child is found, so a hole
            // without one keeps the previous hole's value.
            CourseSetting(_courses[i], _infos[i], ref green, ref courseMesh);

            {
                _landLight.intensity = _background.GetLandLightSetting(start + i).Intensity;
                _landLight.transform.eulerAngles = _background.GetLandLightSetting(start + i).EulerAngles;
            }

            yield return StartCoroutine(CaptureNoCourse(courseMesh, green, start, i));

            // Started without yielding on it; the WaitUntil on SettingDone below is what holds the
            // loop.
            StartCoroutine(_background.LowerTerrain(_courses[i].Course, 10.0f, true, 3f, 100f));
            MoveCenterPos(courseMesh, _cam);
            yield return new WaitUntil(() => _background.SettingDone);

            // Waiting for the end of the frame lets rendering finish, so ReadPixels in ScreenShot
            // reads the completed image.
            yield return new WaitForEndOfFrame();

            // 캡쳐 + 저장
            var texture = ScreenShot(_resolution.x, _resolution.y);
            // The name records hole, camera x/z and size: key "ab", hole 3, camera at (120, -40)
            // and size 350 give "ab03_minimap_120_-40_350".
            key = $"{CurrentGCInfo.key}{start + i:00}_minimap_{_camTR.position.x}_{_camTR.position.z}_{_cam.orthographicSize}";
            SaveTextureToPng(texture, key);
            MoveCenterPos(green, _cam);
            yield return IVYieldInstructionCache.WaitForSeconds(1);
            yield return new WaitForEndOfFrame();
            var texture2 = ScreenShot(_resolution.x, _resolution.y);
            // The name was built before the move to the green, so the "_c" file carries the
            // whole-hole position and size, not the green framing.
            key += "_c";
            SaveTextureToPng(texture2, key);

            // 비활성화
            _courses[i].gameObject.SetActive(false);

        }

        Capturing = false;
        Debug.Log("정상 종료");
    }

    /// <summary>
    /// Takes the whole-hole and green framings with the course object hidden and the foliage
    /// terrain's heightmap drawn in place of the base terrain's. It re-shows the course after each
    /// shot and turns foliage heightmap drawing off at the end, while the base terrain's
    /// drawHeightmap stays false.
    /// </summary>
    IEnumerator CaptureNoCourse(MeshCollider courseMesh, Transform green, int start, int i)
    {
        _background.Terrain.drawHeightmap        = false;
        _background.TerrainFoliage.drawHeightmap = true;

        // The camera is framed while the course is still active, because both framing methods read
        // collider bounds from children of Course; the course is hidden only after that.
        MoveCenterPos(courseMesh, _cam);
        _courses[i].Course.SetActive(false);
        yield return IVYieldInstructionCache.WaitForSeconds(1);
        yield return new WaitForEndOfFrame();

        var texture = ScreenShot(_resolution.x, _resolution.y);
        var key = $"{CurrentGCInfo.key}{start + i:00}_minimap_{_camTR.position.x}_{_camTR.position.z}_{_cam.orthographicSize}_NoFBX";
        SaveTextureToPng(texture, key);

        _courses[i].Course.SetActive(true);

        MoveCenterPos(green, _cam);
        _courses[i].Course.SetActive(false);
        yield return IVYieldInstructionCache.WaitForSeconds(1);
        yield return new WaitForEndOfFrame();

        var texture2 = ScreenShot(_resolution.x, _resolution.y);
        key = $"{CurrentGCInfo.key}{start + i:00}_minimap_{_camTR.position.x}_{_camTR.position.z}_{_cam.orthographicSize}_c_NoFBX";
        SaveTextureToPng(texture2, key);

        _courses[i].Course.SetActive(true);

        _background.TerrainFoliage.drawHeightmap = false;
    }

    /// <summary>
    /// Frees whatever the previous LoadAssets produced; IsValid skips default or already-released
    /// handles, so a first call with nothing loaded does nothing to them.
    /// </summary>
    void HandleRelease()
    {
        if (_backgroundHandle.IsValid())
            Addressables.Release(_backgroundHandle);
        if (_background != null)
            Destroy(_background.gameObject);

        if (_courseHandle != null)
        {
            for (int i = 0; i < _courseHandle.Length; ++i)
            {
                if (_courseHandle[i].IsValid())
                    Addressables.Release(_courseHandle[i]);
            }
        }

        if (_courses != null)
        {
            for (int i = 0; i < _courses.Length; ++i)
            {
                if (_courses[i] != null)
                    Destroy(_courses[i].gameObject);
                // _infos was allocated with the same length as _courses, so the shared index is in
                // range.
                if (_infos[i] != null)
                    Destroy(_infos[i]);
            }
        }
    }

    /// <summary>
    /// Activates the hole, places trees, hands the hole to the background, then sorts Course's
    /// direct children by lowercase name to find the green, the framing mesh and the materials for
    /// CourseDirectionSetting.
    /// </summary>
    void CourseSetting(IVGame3DCourse game3dCourse, GameObject info, ref Transform green, ref MeshCollider courseMesh)
    {
        game3dCourse.gameObject.SetActive(true);

        // 나무 배치
        IVTree3DManager.SetMinimapTree(_background.VSP, TreeIds, _cam,
                                       _sun, _background.TerrainFoliage.gameObject);

        _background.SetPackage(game3dCourse);

        var courses = game3dCourse.Course.transform;
        var fairways   = new List<Material>();
        var greenFringes = new List<Material>();
        var rough      = new List<Material>();

        int count = courses.childCount;
        for (int i = 0; i < count; ++i)
        {
            var child = courses.GetChild(i);
            var key = child.name.ToLower();
            // A child whose name contains "_green" counts as the green unless it is a fringe or
            // its name contains "hole50"; if several children match, the last one wins.
            if (key.Contains("_green") &&
               !key.Contains("hole50") &&
               !key.Contains("_greenfringe"))
            {
                green = courses.GetChild(i);
            }
            else if (key.Contains("_deeprough")
                     && key.Contains("hole99"))
            {
                var mf = child.gameObject.GetComponent<MeshFilter>();
                // The collider takes the rendered mesh, so its bounds and vertices are the ones
                // GetMeshVec measures.
                courseMesh = child.gameObject.GetOrAddComponent<MeshCollider>();
                courseMesh.sharedMesh = mf.sharedMesh;
                // Sets the camera height to 200 above the centre of this mesh's bounds, leaving x
                // and z unchanged.
                _camTR.position = new Vector3(_camTR.position.x, courseMesh.bounds.center.y + 200f, _camTR.position.z);
            }
            else if (key.Contains("greenfringe"))
            {
                var mr = child.gameObject.GetComponent<MeshRenderer>();
                // Renderer.material gives this renderer its own material instance, so changes
                // there leave the shared material untouched.
                greenFringes.Add(mr.material);
            }
            else if (key.Contains("fairway"))
            {
                var mr = child.gameObject.GetComponent<MeshRenderer>();
                fairways.Add(mr.material);
            }
            else if (key.Contains("semirough"))
            {
                var mr = child.gameObject.GetComponent<MeshRenderer>();
                rough.Add(mr.material);
            }
        }

        IVHoleAsset3DController.CourseDirectionSetting(info.transform, fairways.ToArray(), greenFringes.ToArray(), rough.ToArray());

    }

    /// <summary>
    /// Companion to Show: waits for loading the same way MoveAndCapture does, sets up only the
    /// first loaded hole, and frames it without capturing.
    /// </summary>
    IEnumerator MoveCenterPos(bool isGreen)
    {
        while (true)
        {
            if (_state == AssetState.ASSET_LOADED)
                break;
            else if (_state == AssetState.FAIL)
                yield break;

            yield return null;
        }

        Transform   green      = null;
        MeshCollider courseMesh = null;

        CourseSetting(_courses[0], _infos[0], ref green, ref courseMesh);

        if (!isGreen)
        {
            MoveCenterPos(courseMesh, _cam);
        }
        else
        {
            MoveCenterPos(green, _cam);
        }
    }

    /// <summary>
    /// Measures two diagonals through the mesh's bounds centre and keeps the longer one as the
    /// span, rounding the camera size to a step of 50. For example, dist 700 gives sqrt(490000/2) ≈
    /// 495; 495/50 = 9.9 rounds to 10, so the size is 10*50 + 50 = 550.
    /// </summary>
    public static void MoveCenterPos(MeshCollider courseMesh, Camera cam)
    {
        var camTR = cam.transform;

        Vector2 leftTop  = GetMeshVec(courseMesh, new Vector2(500, 500), out float dist1);
        Vector2 leftDown = GetMeshVec(courseMesh, new Vector2(-500, 500), out float dist2);


        Vector2 center;
        float dist;

        // On a tie the second diagonal is used.
        if (dist1 > dist2)
        {
            dist = dist1;
            center = leftTop;
        }
        else
        {
            dist = dist2;
            center = leftDown;
        }

        float x = center.x;
        float z = center.y;


        // If no vertex lies within 300 of the centre, dist is 0 and the size comes out as 50.
        var size = Mathf.RoundToInt(Mathf.Sqrt((dist * dist) / 2) / 50);
        size = (size * 50) + 50;

        camTR.position = new Vector3(x, camTR.position.y, z);
        cam.orthographicSize = size;

    }
    /// <summary>
    /// Centres on the x/z midpoint of the green collider's bounds at a fixed size of 100 and keeps
    /// the camera height. green must be non-null and carry a MeshCollider, which is enabled first
    /// so its bounds are not empty.
    /// </summary>
    public static void MoveCenterPos(Transform green, Camera cam)
    {
        var camTR = cam.transform;

        var greenCol = green.GetComponent<MeshCollider>();
        greenCol.enabled = true;

        var boundsMax = greenCol.bounds.max;
        var boundsMin = greenCol.bounds.min;

        var x = (boundsMax.x + boundsMin.x) / 2f;
        var z = (boundsMax.z + boundsMin.z) / 2f;


        var size = 100;

        camTR.position = new Vector3(x, camTR.position.y, z);
        cam.orthographicSize = size;
    }

    /// <summary>
    /// From the vertices within 300 (x/z) of the bounds centre, picks the one closest to
    /// centre+offset and the one closest to centre-offset. It returns their midpoint, with x
    /// replaced by the middle of those vertices' x range; dist is the distance between the two
    /// picks.
    /// </summary>
    static Vector2 GetMeshVec(MeshCollider meshCol, Vector2 offset, out float dist)
    {
        var meshRenderer = meshCol.GetComponent<MeshRenderer>();

        Vector2 center = new Vector2(meshCol.bounds.center.x, meshCol.bounds.center.z);

        Vector2 a = center + offset;
        Vector2 b = center - offset;

        Vector2 nearestA = center;
        Vector2 nearestB = center;


        float min = center.x;
        float max  = center.x;

        // The collider's object must also have a MeshRenderer; it is enabled here.
        meshRenderer.enabled = true;

        Vector3[] points = meshCol.sharedMesh.vertices;

        foreach (Vector3 p in points)
        {
            Vector2 v2 = new Vector2(p.x, p.z);


            if (Vector2.Distance(v2, center) > 300)
                continue;

            // 꼭지점에 대한 박스 좌표
            if (Vector2.Distance(v2, a) < Vector2.Distance(nearestA, a))
            {
                nearestA = v2;
            }
            else if (Vector2.Distance(v2, b) < Vector2.Distance(nearestB, b))
            {
                nearestB = v2;
            }

            // 캡쳐 중심 x 좌표
            if (v2.x < min)
            {
                min = v2.x;
            }
            else if (v2.x > max)
            {
                max = v2.x;
            }
        }



        center = (nearestA + nearestB) / 2;
        center.x = (max + min) / 2f;
        dist = Vector2.Distance(nearestA, nearestB);
        return center;
    }

    /// <summary>
    /// Reads the lower-left width x height pixels from the current render target, so callers first
    /// yield WaitForEndOfFrame; Apply then uploads the pixels to the texture.
    /// </summary>
    public static Texture2D ScreenShot(int width, int height)
    {
        var texture = new Texture2D(width, height);
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Same fileName overwrites the existing PNG without warning. The texture is destroyed once
    /// written.
    /// </summary>
    public static void SaveTextureToPng(Texture2D texture, string fileName)
    {
        if (!Directory.Exists(MAIN_PATH))
            Directory.CreateDirectory(MAIN_PATH);

        var bytes = texture.EncodeToPNG();
        var path = $"{MAIN_PATH}/{fileName}.png";
        File.WriteAllBytes(path, bytes);
        Destroy(texture);
    }
}
