// Stand-in for the Unity engine (not Unity's code): Transform (local values in a parent chain), RectTransform.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new();
    internal Vector3 localPos = Vector3.zero, localScl = Vector3.one;
    internal Quaternion localRot = Quaternion.identity;

    internal Transform() { }
    internal void CopyFrom(Transform o) { localPos = o.localPos; localRot = o.localRot; localScl = o.localScl; }

    public Vector3 localPosition { get => localPos; set => localPos = value; }
    public Quaternion localRotation { get => localRot; set => localRot = value; }
    public Vector3 localScale { get => localScl; set => localScl = value; }
    public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
    public Vector3 position
    {
        get => parentT == null ? localPos : parentT.TransformPoint(localPos);
        set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => parentT == null ? localRot : parentT.rotation * localRot;
        set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    /// <summary>
    /// lossyScale is private in this stub, unlike Unity, where it is a public read-only property.
    /// </summary>
    Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 p)
    {
        var v = localRot * Vector3.Scale(localScl, p) + localPos;
        return parentT == null ? v : parentT.TransformPoint(v);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        var v = Quaternion.Inverse(localRot) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPos);
        return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
    }
    static float Div(float a, float b) => b == 0 ? 0 : a / b;

    public void LookAt(Vector3 worldPosition)
    {
        var d = worldPosition - position;
        if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
    }
    public void Rotate(Vector3 eulers, Space relativeTo)
    {
        var q = Quaternion.Euler(eulers);
        if (relativeTo == Space.Self) localRot = localRot * q; else rotation = q * rotation;
    }

    public Transform parent => parentT;
    /// <summary>
    /// root is internal in this stub, while Unity makes it public.
    /// </summary>
    internal Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// A transform without a parent gives 0 in this stub, unlike Unity, which gives its place among
    /// the root objects of its scene.
    /// </summary>
    public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
    bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

    // A path "a/b" goes down the levels.
    public Transform Find(string n)
    {
        Transform cur = this;
        foreach (var part in n.Split('/'))
        {
            cur = cur.children.Find(c => c.go.name == part);
            if (cur == null) return null;
        }
        return cur;
    }

    // Keeps the world position, rotation and scale.
    public void SetParent(Transform p)
    {
        if (p == parentT || p == this) return;
        if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform can't be its own ancestor"); return; }
        Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
        bool before = go.activeInHierarchy;
        parentT?.children.Remove(this);
        parentT = p;
        if (p != null)
        {
            p.children.Add(this);
            if (p.go.sceneData != go.sceneData) go.SetScene(p.go.sceneData);
        }
        position = wp; rotation = wr;
        var ps = p == null ? Vector3.one : p.lossyScale;
        localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
        bool after = go.activeInHierarchy;
        if (before && !after) Engine.Deactivated(go);
        else if (!before && after) Engine.Activated(go);
    }
}

public sealed class RectTransform : Transform
{
    /// <summary>
    /// The pivot is private and fixed at the centre in this stub, unlike Unity, where pivot is a
    /// public settable property.
    /// </summary>
    Vector2 pivot = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    // Anchors at one point: the anchored position is the local x, y.
    public Vector2 anchoredPosition
    {
        get => new Vector2(localPos.x, localPos.y);
        set => localPos = new Vector3(value.x, value.y, localPos.z);
    }
    public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
}
