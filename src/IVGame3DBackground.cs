using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A 3D course's surroundings: terrain, foliage terrain, vegetation and the land light of each
/// hole. The terrain is lowered under each hole's course so it never shows through it.
/// </summary>
public class IVGame3DBackground : MonoBehaviour
{
    [Serializable]
    public class LandLightSetting
    {
        public float Intensity = 1f;
        public Vector3 EulerAngles = new Vector3(50f, -30f, 0f);
    }

    [SerializeField] private Terrain _terrain;
    [SerializeField] private Terrain _terrainFoliage;
    [SerializeField] private GameObject _vsp;
    /// <summary>
    /// One per hole, hole 1 first.
    /// </summary>
    [SerializeField] private LandLightSetting[] _landLightSettings = new LandLightSetting[0];

    private float _terrainBaseY;
    private float _foliageBaseY;

    public Terrain Terrain => _terrain;
    public Terrain TerrainFoliage => _terrainFoliage;
    public GameObject VSP => _vsp;
    /// <summary>
    /// True once the terrain has been lowered under the current course.
    /// </summary>
    public bool SettingDone { get; private set; }

    #region Public Methods
    /// <summary>
    /// Remembers the terrain heights and colours the vegetation from the tree data.
    /// </summary>
    public void Init()
    {
        SettingDone = false;
        _terrainBaseY = _terrain.transform.position.y;
        _foliageBaseY = _terrainFoliage.transform.position.y;
        IVTree3DManager.ApplyTreeColors(_vsp);
    }

    /// <summary>
    /// Takes the course to set up next and puts the terrain back to its height for it.
    /// </summary>
    public void SetPackage(IVGame3DCourse course)
    {
        SettingDone = false;
        Debug.Log($"Background set for {course.name}");
        SetHeight(_terrain, _terrainBaseY);
        SetHeight(_terrainFoliage, _foliageBaseY);
    }

    /// <summary>
    /// Over the given seconds, lowers the terrain (and the foliage terrain with lowerFoliage) to
    /// margin below the course's lowest point, at most maxDepth, then sets SettingDone.
    /// </summary>
    public IEnumerator LowerTerrain(GameObject course, float seconds, bool lowerFoliage = false, float margin = 0.5f, float maxDepth = 20f)
    {
        SettingDone = false;
        float lowest = GetLowestPoint(course);
        float terrainTarget = Mathf.Clamp(lowest - margin, _terrainBaseY - maxDepth, _terrainBaseY);
        float foliageTarget = Mathf.Clamp(lowest - margin, _foliageBaseY - maxDepth, _foliageBaseY);

        float terrainStart = _terrain.transform.position.y;
        float foliageStart = _terrainFoliage.transform.position.y;
        float time = 0;
        while (time < seconds)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp(time / seconds, 0f, 1f);
            SetHeight(_terrain, Mathf.Lerp(terrainStart, terrainTarget, t));
            if (lowerFoliage)
            {
                SetHeight(_terrainFoliage, Mathf.Lerp(foliageStart, foliageTarget, t));
            }
            yield return null;
        }

        SetHeight(_terrain, terrainTarget);
        if (lowerFoliage)
        {
            SetHeight(_terrainFoliage, foliageTarget);
        }
        SettingDone = true;
        Debug.Log($"LowerTerrain done: {course.name} ({terrainTarget})");
    }

    /// <summary>
    /// The land light of a hole (from 1); a hole past the list uses the last setting.
    /// </summary>
    public LandLightSetting GetLandLightSetting(int hole)
    {
        if (_landLightSettings == null || _landLightSettings.Length == 0)
        {
            return new LandLightSetting();
        }
        return _landLightSettings[Math.Min(Math.Max(hole - 1, 0), _landLightSettings.Length - 1)];
    }
    #endregion

    #region Private Methods
    private static float GetLowestPoint(GameObject course)
    {
        float lowest = course.transform.position.y;
        bool found = false;
        foreach (var renderer in course.GetComponentsInChildren<Renderer>())
        {
            float y = renderer.bounds.min.y;
            if (!found || y < lowest)
            {
                lowest = y;
                found = true;
            }
        }
        return lowest;
    }

    private static void SetHeight(Terrain terrain, float y)
    {
        var position = terrain.transform.position;
        terrain.transform.position = new Vector3(position.x, y, position.z);
    }
    #endregion
}
