using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reads the hole's ground: a ray cast down onto the ground's surfaces gives the surface kind under
/// a point and the ground height there. Each surface is the ground object or one of its children
/// with a collider, named after its kind ("fairway", "rough", "green", "fringe", "bunker",
/// "hazard", "ob").
/// </summary>
public static class IVFieldChecker
{
    public enum MaskType { MT_NONE, MT_FAIRWAY, MT_ROUGH, MT_GREEN, MT_EDGE, MT_BUNKER, MT_HAZARD, MT_OB }

    private struct Surface
    {
        public Collider collider;
        public MaskType maskType;
    }

    /// <summary>
    /// The ground's own renderer; the debug panel reads this field by reflection to toggle it.
    /// </summary>
    private static Renderer renderer;
    private static readonly List<Surface> _surfaces = new List<Surface>();

    #region Public Methods
    public static void SetHoleOneMesh(GameObject onemesh)
    {
        _surfaces.Clear();
        renderer = null;
        if (onemesh == null)
            return;

        renderer = onemesh.GetComponent<Renderer>();
        var colliders = onemesh.GetComponentsInChildren<Collider>();
        foreach (var collider in colliders)
        {
            var maskType = ParseMaskType(collider.gameObject.name);
            if (maskType != MaskType.MT_NONE)
                _surfaces.Add(new Surface { collider = collider, maskType = maskType });
        }

        // A plain ground with no named surface is one fairway.
        if (_surfaces.Count == 0)
        {
            foreach (var collider in colliders)
                _surfaces.Add(new Surface { collider = collider, maskType = MaskType.MT_FAIRWAY });
        }
    }

    /// <summary>
    /// Casts down through the point's x and z onto every surface; the highest hit wins (at equal
    /// height the more specific surface). onHeight gets the ground height only when a surface is hit.
    /// </summary>
    public static MaskType GetFieldMask(Vector3 position, UnityAction<float> onHeight = null)
    {
        var result = MaskType.MT_NONE;
        float height = float.NegativeInfinity;

        foreach (var surface in _surfaces)
        {
            if (surface.collider == null)
                continue;

            var bounds = surface.collider.bounds;
            var origin = new Vector3(position.x, bounds.max.y + 1f, position.z);
            if (!surface.collider.Raycast(new Ray(origin, Vector3.down), out var hit, bounds.size.y + 2f))
                continue;

            bool higher = hit.point.y > height + 0.001f;
            bool sameHeight = Mathf.Abs(hit.point.y - height) <= 0.001f;
            if (higher || (sameHeight && Rank(surface.maskType) > Rank(result)))
            {
                height = Mathf.Max(height, hit.point.y);
                result = surface.maskType;
            }
        }

        if (result != MaskType.MT_NONE)
            onHeight?.Invoke(height);

        return result;
    }

    public static bool IsOB(Vector3 position)
    {
        return GetFieldMask(position) == MaskType.MT_OB;
    }

    public static bool IsHazard(Vector3 position)
    {
        return GetFieldMask(position) == MaskType.MT_HAZARD;
    }

    /// <summary>
    /// Bounds of the first surface of that kind, for placing things on it (the cup on the green).
    /// </summary>
    public static bool TryGetSurfaceBounds(MaskType maskType, out Bounds bounds)
    {
        foreach (var surface in _surfaces)
        {
            if (surface.collider != null && surface.maskType == maskType)
            {
                bounds = surface.collider.bounds;
                return true;
            }
        }
        bounds = default;
        return false;
    }
    #endregion

    #region Private Methods
    private static MaskType ParseMaskType(string objectName)
    {
        var name = objectName.ToLowerInvariant();

        if (name.Contains("fringe") || name.Contains("edge") || name.Contains("apron")) return MaskType.MT_EDGE;
        if (name.Contains("green")) return MaskType.MT_GREEN;
        if (name.Contains("bunker") || name.Contains("sand")) return MaskType.MT_BUNKER;
        if (name.Contains("hazard") || name.Contains("water")) return MaskType.MT_HAZARD;
        if (name.Contains("fairway") || name.Contains("tee")) return MaskType.MT_FAIRWAY;
        if (name.Contains("rough")) return MaskType.MT_ROUGH;
        if (name.Contains("outofbounds")) return MaskType.MT_OB;

        foreach (var part in name.Split('_', '-', ' ', '.'))
        {
            if (part == "ob") return MaskType.MT_OB;
        }
        return MaskType.MT_NONE;
    }

    /// <summary>
    /// Order for surfaces hit at the same height: the more specific one lies on top.
    /// </summary>
    private static int Rank(MaskType maskType)
    {
        switch (maskType)
        {
            case MaskType.MT_ROUGH: return 1;
            case MaskType.MT_FAIRWAY: return 2;
            case MaskType.MT_EDGE: return 3;
            case MaskType.MT_GREEN: return 4;
            case MaskType.MT_BUNKER: return 5;
            case MaskType.MT_HAZARD: return 6;
            case MaskType.MT_OB: return 7;
            default: return 0;
        }
    }
    #endregion
}
