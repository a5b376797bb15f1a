/*
 * Routes a hole's loaded 3D objects by name and prepares them for play. SetAsset3D parents each
 * object under HoleAssetParent and hands it to the onemesh, course or background handler. The
 * course handler records the current hole's green and gathers its fairway, fringe and semirough
 * materials. SetAssets then runs the base lookup, turns those materials' patterns toward the
 * tee-to-hole direction, sets the lights and starts lowering the background terrain, so the
 * background must already have arrived. Each SetHole event carves the holecup into the green's
 * material.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IVHoleAsset3DController : IVHoleAssetController
{
    [SerializeField] private IVHolecupController _holecupController;
    /// <summary>
    /// SetNewCourse fills these lists with shared materials, so the rotation written to them
    /// reaches every renderer that uses those assets.
    /// </summary>
    private List<Material> _fairwayMat = new List<Material>();
    private List<Material> _apronMat = new List<Material>();
    private List<Material> _semiRoughMat = new List<Material>();
    [Space]
    [SerializeField] private Light _sun;
    [SerializeField] private Light _landLight;
    [SerializeField] private Material _onemeshRenderMaterial;

    private IVGame3DBackground _background;
    private IVGame3DCourse _course;
    private MeshCollider _greenCollider;
    private Renderer _greenRenderer;

    public const float GREEN_DISTANCE = 7.5f;
    public IVGame3DBackground Background => _background;
    public IVGame3DCourse Course => _course;

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();
        IVGameEvent.AddListener(IVGameEventEnum.SetHole, OnSetHole);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.SetHole, OnSetHole);
    }
    #endregion

    #region Private Methods
    private void OnSetHole()
    {
        // Stays null until SetNewCourse has found a green for the current hole; until then nothing
        // is carved.
        if (_greenRenderer != null)
        {
            CarveHoleInGreen(_greenRenderer.sharedMaterial, _holecupController.GetHoleCup());
        }
    }
    #endregion
    
    #region Public Methods
    public override void SetAssets()
    {
        // Fills BackTee, the tee list and the holecup position that the following steps read.
        base.SetAssets();

        // BackTee's grandparent is the course info root.
        CourseDirectionSetting(BackTee.transform.parent.parent, _fairwayMat.ToArray(), _apronMat.ToArray(), _semiRoughMat.ToArray());
        // Reads _background, so a background object must already have gone through SetAsset3D.
        SetLight();

        _background.SetPackage(_course);
        // The lowering runs over later frames as a coroutine on this component, so SetAssets
        // returns before it ends.
        StartCoroutine(_background.LowerTerrain(_course.Course, 5f));
    }

    public static void CourseDirectionSetting(Transform courseInfo, Material[] fairways, Material[] aprons, Material[] semiRoughs)
    {
        // Takes the last tee child, the back tee when there is one.
        var tee = courseInfo.Find("Tee").GetChild(courseInfo.Find("Tee").childCount - 1).position;
        var hole = courseInfo.Find("Hole").transform.position;
        var direction = (hole - tee).normalized;

        int AY;
        // AY and AX flip the axes before the unsigned angle to +x is taken. Example: direction
        // (0.6, 0, 0.8) has x*z > 0 and x > 0, so AY = 1 and AX = -1, giving (0.6, -0.8) and about
        // 53.13 degrees; (0.8, 0, -0.6) gives AY = -1, then (-0.8, -0.6) and about 143.13 degrees.
        if (direction.x * direction.z > 0)
        {
            AY = direction.x > 0 ? 1 : -1;
        }
        else
        {
            AY = direction.x > direction.z ? -1 : 1;
        }
        int AX = AY * -1;
        var toPixelSpace = new Vector2(direction.x * AY, direction.z * AX);
        // Vector2.Angle is unsigned, so the shaders receive a value from 0 to pi, in radians.
        var radians = Mathf.Deg2Rad * Vector2.Angle(toPixelSpace, Vector2.right);
        foreach (var f in fairways)
        {
            f.SetFloat("_RotationDegrees", radians);
        }
        foreach (var a in aprons)
        {
            a.SetFloat("_RotationDegrees_g", radians);
        }
        foreach (var s in semiRoughs)
        {
            s.SetFloat("_RotationDegrees_r", radians);
        }
    }

    public void SetAsset3D(GameObject go)
    {
        // Builds the per-hole name prefix: the course key followed by the hole number padded to
        // two digits, so hole 7 gives key + "07".
        string courseKey = string.Format("{0}{1:00}",
                                           IVGolfCourseManager.Instance.CurrentGCInfo.key,
                                           IVGolfCourseManager.Instance.CourseNum);
        // Every object is reparented, even one that matches none of the names below and is
        // otherwise left alone.
        go.transform.SetParent(HoleAssetParent.transform);
        if (go.name == courseKey + "_onemesh")
        {
            SetNewOnemesh(go);
        }
        else if (go.name == courseKey + "_Course")
        {
            SetNewCourse(go);
        }
        else if (go.name == IVGolfCourseManager.Instance.CurrentGCInfo.key + "01" + "_Background")
        {
            // The background is named after hole 01 whatever the current hole is, so one
            // background object serves every hole of a course.
            SetNewBackground(go);
        }

    }

    public float GetDistanceGreenTo(Vector3 pos)
    {
        return GetDistanceGreenTo(_greenCollider, pos);
    }

    public bool CheckSetDone()
    {
        return _background.SettingDone;
    }
    #endregion

    #region Private Methods
    private void SetNewBackground(GameObject go)
    {
        _background = go.GetComponent<IVGame3DBackground>();
        _background.Init();
    }
    private void SetNewCourse(GameObject go)
    {
        if (_course != null)
        {
            var oldCourse = _course.gameObject;
            // Deactivating first hides the old course at once, because Destroy only removes it at
            // the end of the frame.
            oldCourse.SetActive(false);
            Destroy(oldCourse);
            _course = null;
        }
        _course = go.GetComponent<IVGame3DCourse>();
        _fairwayMat.Clear();
        _apronMat.Clear();
        _semiRoughMat.Clear();
        for (int i = 0; i < _course.Course.transform.childCount; i++)
        {
            var element = _course.Course.transform.GetChild(i).gameObject;
            var elementName = element.name.ToLower();
            // A child belongs to the current hole only if its lowercase name contains hole plus
            // the two-digit number, such as hole07; all other children are skipped.
            if (elementName.Contains($"hole{IVGolfCourseManager.Instance.CourseNum:00}"))
            {
                // The greenfringe test is needed because that name also contains green; fringe
                // materials go to the apron list instead.
                if (elementName.Contains("green") && !elementName.Contains("greenfringe"))
                {
                    _greenRenderer = element.GetComponent<Renderer>();
                    _greenCollider = element.GetComponent<MeshCollider>();
                    _greenCollider.enabled = false;
                }
                else if (elementName.Contains("greenfringe"))
                {
                    var meshRenderer = element.GetComponent<MeshRenderer>();
                    _apronMat.Add(meshRenderer.sharedMaterial);
                }
                else if (elementName.Contains("fairway"))
                {
                    var meshRenderer = element.GetComponent<MeshRenderer>();
                    _fairwayMat.Add(meshRenderer.sharedMaterial);
                }
                else if (elementName.Contains("semirough"))
                {
                    var meshRenderer = element.GetComponent<MeshRenderer>();
                    _semiRoughMat.Add(meshRenderer.sharedMaterial);
                }
            }
        }
    }
    private void SetNewOnemesh(GameObject go)
    {
        CreateOnemeshRender(go, _onemeshRenderMaterial).transform.SetParent(HoleAssetParent);
    }

    private void SetLight()
    {
        // The sun angle comes from the course info, while the land light's intensity and angles
        // come from the background's setting for the current hole.
        _sun.transform.eulerAngles = IVGolfCourseManager.Instance.CurrentGCInfo.lightRotation;
        _landLight.intensity = _background.GetLandLightSetting(IVGolfCourseManager.Instance.CourseNum).Intensity;
        _landLight.transform.eulerAngles = _background.GetLandLightSetting(IVGolfCourseManager.Instance.CourseNum).EulerAngles;
    }
    #endregion

    #region Public Static Methods
    public static float GetDistanceGreenTo(MeshCollider greenCollider, Vector3 pos)
    {
        // Brute-force nearest vertex in the XZ plane. The result is the distance to the closest
        // mesh vertex, not to the surface between vertices, and it starts from vertex 0.
        Vector3[] vertices = greenCollider.sharedMesh.vertices;
        var minDistance = IVUtil.DistanceXZ(pos, vertices[0]);

        foreach (var pt in vertices)
        {
            var distance = IVUtil.DistanceXZ(pt, pos);
            if (distance < minDistance)
            {
                minDistance = distance;
            }
        }
        return minDistance;
    }

    public static GameObject CreateOnemeshRender(GameObject onemesh, Material renderMat)
    {
        var onemeshRender = Instantiate(onemesh);
        onemeshRender.name = onemesh.name + "_render";
        onemeshRender.layer = IVUtil.FindLayerIndex("Grid");

        // GetComponentsInChildren also returns the root itself, which the check below keeps;
        // descendants are removed at the end of the frame.
        if (onemeshRender.transform.childCount > 0)
        {
            var onemeshTransforms = onemeshRender.GetComponentsInChildren<Transform>();
            foreach (var tr in onemeshTransforms)
            {
                if (tr.gameObject != onemeshRender)
                {
                    Destroy(tr.gameObject);
                }
            }
        }

        var renderer = onemeshRender.GetComponent<MeshRenderer>();
        renderer.enabled = true;   
        // One slot per existing material keeps the slot count unchanged while every slot uses
        // renderMat.
        var newMats = new Material[renderer.sharedMaterials.Length];
        for (var i = 0; i < newMats.Length; i++)
        {
            newMats[i] = renderMat;
        }
        renderer.sharedMaterials = newMats;

        var collider = onemeshRender.GetComponent<MeshCollider>();
        if (collider != null)
        {
            Destroy(collider);
        }
        
        return onemeshRender;
    }

    //구멍 깎는 코드
    public static void CarveHoleInGreen(Material greenMat, GameObject holecup)
    {
        if (greenMat == null)
            return;
        Debug.Log($"CarveHoleInGreen: {IVGameData.HolecupPosition}");
        greenMat.SetVector("_HolecupPosition", IVGameData.HolecupPosition);
        var holecupMesh = holecup.GetComponent<MeshFilter>();
        // The radius is half the cup mesh's x size times its local x scale; for example, size 0.2
        // at scale 0.54 gives 0.054.
        greenMat.SetFloat("_HolecupRadius", holecupMesh.sharedMesh.bounds.size.x * holecup.transform.localScale.x / 2);
    }
    #endregion
}
