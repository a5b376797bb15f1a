/*
 * Finds a loaded hole's named pieces under a shared parent and exposes its tees, hole position and
 * map center points. Awake creates the empty HoleAssetParent that loaded objects are placed under.
 * SetAssets later finds the key-and-hole-numbered children there and reads the tee and hole
 * transforms from the info object. It also stores a random holecup position in IVGameData for
 * other components to read. GetTeePosition chooses from these tees, so it relies on SetAssets
 * having run.
 */
using UnityEngine;

public class IVHoleAssetController : MonoBehaviour
{
    public Transform Onemesh { get; private set; }
    public Transform HoleAssetParent { get; private set; }
    public Transform CourseInfoParent { get; private set; }
    public Transform LadyTee { get; private set; }
    public Transform FrontTee { get; private set; }
    public Transform BackTee { get; private set; }
    public Transform KidsTee { get; private set; }
    public Transform Par3Tee { get; private set; }
    public GameObject[] HazardEscape { get; private set; }
    public Vector3 HolePosition { get; private set; }
    public Vector2[] MapcenterPoints { get; private set; }
    
    [SerializeField] private IVHolecupRandomPlacer _holecupRandomPlacer;
    protected Transform _teePositions;
    
    #region MonoBehaviour
    protected virtual void Awake()
    {
        CreateHoleAssetParent();
    }
    #endregion

    #region Protected Methods
    protected void CreateHoleAssetParent()
    {
        // The parent is a new root object in the scene, not a child of this component.
        HoleAssetParent = new GameObject("HoleAssetParent").transform;
    }
    #endregion

    #region Public Methods
    public virtual void SetAssets()
    {
        Onemesh = FindHoleStuff(HoleAssetParent, IVGolfCourseManager.Instance.CourseNum, IVGolfCourseManager.Instance.CurrentGCInfo.key, "_onemesh");
        IVFieldChecker.SetHoleOneMesh(Onemesh.gameObject);
        CourseInfoParent = FindHoleStuff(HoleAssetParent, IVGolfCourseManager.Instance.CourseNum, IVGolfCourseManager.Instance.CurrentGCInfo.key, "_info");
        _teePositions = CourseInfoParent.Find("Tee");
        // Tee children must be ordered Kids, Lady, Front, then an optional Back; a hole without
        // one plays the Back tee from the Front tee.
        KidsTee = _teePositions.GetChild(0);
        LadyTee = _teePositions.GetChild(1);
        FrontTee = _teePositions.GetChild(2);
        BackTee = FrontTee;
        if (_teePositions.childCount >= 4)
        {
            BackTee = _teePositions.GetChild(3);
        }
        HolePosition = CourseInfoParent.Find("Hole").position;
        // Optional: Find returns null when there is no par3Tee child, and Par3Tee then stays null.
        Par3Tee = CourseInfoParent.Find("par3Tee")?.transform;

        var mapCenterParent = FindHoleStuff(HoleAssetParent, IVGolfCourseManager.Instance.CourseNum, IVGolfCourseManager.Instance.CurrentGCInfo.key, "_centerpoint");
        // Only the XZ position of each center-point child is kept, in child order.
        MapcenterPoints = new Vector2[mapCenterParent.childCount];
        for (int i = 0; i < mapCenterParent.transform.childCount; i++)
        {
            MapcenterPoints[i] = new Vector2(mapCenterParent.transform.GetChild(i).transform.position.x, mapCenterParent.transform.GetChild(i).transform.position.z);
        }
        // Searches the whole scene by tag, not just this hole's objects.
        HazardEscape = GameObject.FindGameObjectsWithTag("Hazard_Escape");
        IVGameData.HolecupPosition = _holecupRandomPlacer.GetRandomHolecupPosition();
    }

    private Transform FindHoleStuff(Transform aHoleParent, int holeNum, string course, string suffix)
    {
        // Builds names such as course key + "07" + suffix for hole 7, and returns null when no
        // direct child has that name.
        string aHole = holeNum.ToString("00");
        string aCourse = course + aHole;
        var holeStuff =  aHoleParent.Find(aCourse + suffix);
        if (null == holeStuff)
        {
            return null;
        }
        return holeStuff;
    }

    public Vector3 GetTeePosition(TeeOption tee)
    {
        // Par3 mode ignores the requested tee and relies on Par3Tee having been found.
        if (IVGameSettingManager.GM_PlayMode == GM_PlayModeOption.Par3)
        {
            return Par3Tee.position;
        }

        switch (tee)
        {
            case TeeOption.Lady:
                return LadyTee.position;

            case TeeOption.Front:
                return FrontTee.position;

            case TeeOption.Back:
                return BackTee.position;

            case TeeOption.Kids:
                return KidsTee.position;

            // Any tee option not listed above falls back to the Front tee.
            default:
                return FrontTee.position;
        }
    }

    #endregion

}
