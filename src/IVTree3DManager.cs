using System;
using UnityEngine;

/// <summary>
/// Sets up the vegetation object of a 3D background: one child per tree kind, named by its id.
/// </summary>
public static class IVTree3DManager
{
    private const string COLOR_PROPERTY = "_Color";
    private const string SUN_DIRECTION_PROPERTY = "_SunDirection";

    /// <summary>
    /// For the minimap: shows only the listed tree kinds (all when treeIds is null), puts them on
    /// the foliage terrain, which the no-course shots draw, turns them to the camera's yaw and
    /// lights them from the sun.
    /// </summary>
    public static void SetMinimapTree(GameObject vsp, string[] treeIds, Camera camera, Light sun, GameObject foliage)
    {
        if (vsp == null)
        {
            return;
        }

        vsp.transform.SetParent(foliage.transform);
        for (int i = 0; i < vsp.transform.childCount; i++)
        {
            var tree = vsp.transform.GetChild(i);
            bool show = treeIds == null || Array.IndexOf(treeIds, tree.name) >= 0;
            tree.gameObject.SetActive(show);
            if (!show)
            {
                continue;
            }

            tree.eulerAngles = new Vector3(0f, camera.transform.eulerAngles.y, 0f);
            foreach (var renderer in tree.gameObject.GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetVector(SUN_DIRECTION_PROPERTY, sun.transform.forward);
            }
        }
        ApplyTreeColors(vsp);
    }

    /// <summary>
    /// Colours each tree kind with its tree data's colour, when there is one.
    /// </summary>
    public static void ApplyTreeColors(GameObject vsp)
    {
        if (vsp == null)
        {
            return;
        }

        for (int i = 0; i < vsp.transform.childCount; i++)
        {
            var tree = vsp.transform.GetChild(i);
            var data = IVTreeDataManager.Instance.GetTreeData(tree.name);
            if (data == null)
            {
                continue;
            }
            foreach (var renderer in tree.gameObject.GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetColor(COLOR_PROPERTY, data.Color);
            }
        }
    }
}
