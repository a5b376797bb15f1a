/*
 * Makes minimap captures of a single near-pin 3D scene. Start loads and instantiates one
 * Addressables prefab and turns the camera straight down in orthographic mode; Capture checks the
 * screen resolution and runs one capture pass. That pass finds the rough mesh and up to three
 * greens under GroundCourse, then saves one whole-course shot and one shot per green using the
 * helpers of IVMinimapCapture. Capture does not look at State, so the prefab must already be in
 * the scene when it is called.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class IVMinimapNPCapture : MonoBehaviour
{

    public const string MAIN_PATH = @"D:/MinimapCapture";
    public readonly Vector2Int MiniMap_Resolution = new Vector2Int(4096, 4096);

    /// <summary>
    /// Read once at construction, like the size in IVMinimapCapture.
    /// </summary>
    private Vector2Int _resolution = new Vector2Int(Screen.width, Screen.height);

    private IVMinimapCapture.AssetState _state;
    private AsyncOperationHandle<GameObject> _assetHandle;


    public IVMinimapCapture.AssetState State => _state;

    public bool Capturing { get; private set; }

    Camera _cam;
    Transform _camTR;

    void Awake()
    {
        _state = IVMinimapCapture.AssetState.NONE;
        Capturing = false;
    }

    void Start()
    {
        StartCoroutine(LoadAsset());

        _camTR = transform;
        _camTR.position = new Vector3(_camTR.position.x, 400f, _camTR.position.z);
        _camTR.eulerAngles = new Vector3(90f, 0f, 0f);
        _cam = GetComponent<Camera>();
        _cam.orthographic = true;
        _cam.orthographicSize = 300;
    }

    /// <summary>
    /// On success the prefab is instantiated once and given the prefab's name; on failure State
    /// becomes FAIL and nothing is created.
    /// </summary>
    IEnumerator LoadAsset()
    {
        _state = IVMinimapCapture.AssetState.ASSET_LOADING;

        _assetHandle = Addressables.LoadAssetAsync<GameObject>("nearpin3d");
        yield return _assetHandle;

        if (_assetHandle.Status == AsyncOperationStatus.Succeeded)
        {
            _state = IVMinimapCapture.AssetState.ASSET_LOADED;
            var instance = Instantiate(_assetHandle.Result);
            instance.name = _assetHandle.Result.name;
        }
        else
        {
            Debug.LogError($"Course Info Load Fail");
            _state = IVMinimapCapture.AssetState.FAIL;
        }
    }

    /// <summary>
    /// Saves the whole-course framing first, then one "_c" shot per green, numbered from 01. A
    /// green slot or courseMesh left null makes the framing call throw, and Capturing then stays
    /// true.
    /// </summary>
    IEnumerator MoveAndCapture()
    {
        Transform[] greens = null;
        MeshCollider courseMesh = null;
        FindCourse(ref courseMesh, ref greens);

        IVMinimapCapture.MoveCenterPos(courseMesh, _cam);
        yield return IVYieldInstructionCache.WaitForSeconds(1);
        yield return new WaitForEndOfFrame();
        var texture = IVMinimapCapture.ScreenShot(_resolution.x, _resolution.y);
        // For example, a camera at (10, 20) with size 300 gives "Nearpin3D_01_minimap_10_20_300".
        var fileName = $"Nearpin3D_01_minimap_{_camTR.position.x}_{_camTR.position.z}_{_cam.orthographicSize}";
        IVMinimapCapture.SaveTextureToPng(texture, fileName);

        for (int i = 0; i < greens.Length; ++i)
        {
            IVMinimapCapture.MoveCenterPos(greens[i], _cam);
            yield return IVYieldInstructionCache.WaitForSeconds(1);
            yield return new WaitForEndOfFrame();
            var texture2 = IVMinimapCapture.ScreenShot(_resolution.x, _resolution.y);
            fileName = $"Nearpin3D_{i + 1:00}_minimap_{_camTR.position.x}_{_camTR.position.z}_{_cam.orthographicSize}_c";
            IVMinimapCapture.SaveTextureToPng(texture2, fileName);

        }

        Capturing = false;
        Debug.Log("정상 종료");
    }

    /// <summary>
    /// Same check as in IVMinimapCapture: the size read at construction must be exactly 4096x4096.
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

    public void Capture()
    {
        if (!CheckResolution() || Capturing)
            return;

        Capturing = true;
        StartCoroutine(MoveAndCapture());
    }

    /// <summary>
    /// Scans every Transform under GroundCourse, GroundCourse itself included. A lowercase name
    /// containing "green" but not "fringe" fills the first slot i whose "green{i+1}" it contains,
    /// so "green12" lands in slot 0; later matches overwrite earlier ones.
    /// </summary>
    void FindCourse(ref MeshCollider courseMesh, ref Transform[] greens)
    {
        greens = new Transform[3];
        var holes = GameObject.Find("GroundCourse").GetComponentsInChildren<Transform>();
        foreach (var obj in holes)
        {
            var key = obj.name.ToLower();
            if (key.Contains("green") && !key.Contains("fringe"))
            {
                for (int i = 0; i < greens.Length; ++i)

                {
                    if (key.Contains($"green{i + 1}"))
                    {
                        greens[i] = obj;
                        break;
                    }
                }
            }
            else if (obj.name == "Spline__Hole01-path4387_Rough")
            {
                var mf = obj.GetComponent<MeshFilter>();
                courseMesh = obj.gameObject.AddComponent<MeshCollider>();
                courseMesh.sharedMesh = mf.sharedMesh;
                _camTR.position = new Vector3(_camTR.position.x, courseMesh.bounds.center.y + 200f, _camTR.position.z);

            }
        }

        SetupTree();
    }

    void SetupTree()
    {
    }
}
