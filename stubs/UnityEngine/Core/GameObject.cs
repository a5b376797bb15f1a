// Stand-in for the Unity engine (not Unity's code): GameObject (active state, components, tags, scene).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal Transform tr;
    internal readonly List<Component> comps = new();
    internal bool activeSelfFlag = true;
    internal SceneData sceneData;

    public GameObject(string name)
    {
        this.name = name;
        Engine.Register(this);
        Attach(tr = new Transform());
    }

    internal void Attach(Component c)
    {
        c.go = this;
        c.isAsset = isAsset;
        comps.Add(c);
    }

    public Transform transform => tr;
    public GameObject gameObject => this;
    /// <summary>
    /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
    /// others.
    /// </summary>
    public int layer { get; set; }
    /// <summary>
    /// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag not
    /// defined in the tag manager.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public bool activeSelf => activeSelfFlag;
    public bool activeInHierarchy => !destroyed && activeSelfFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
    public Scene scene => new Scene(tr.root.go.sceneData);

    internal void SetScene(SceneData s)
    {
        sceneData = s;
        foreach (var c in tr.children) c.go.SetScene(s);
    }

    public void SetActive(bool value)
    {
        if (activeSelfFlag == value) return;
        bool before = activeInHierarchy;
        activeSelfFlag = value;
        bool after = activeInHierarchy;
        if (before && !after) Engine.Deactivated(this);
        else if (!before && after) Engine.Activated(this);
    }

    public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default; }
    public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
    public T[] GetComponents<T>() => comps.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
    public T[] GetComponentsInChildren<T>() => InTree<T>().ToArray();
    IEnumerable<T> InTree<T>()
    {
        if (!activeInHierarchy) yield break;
        foreach (var c in comps.ToArray()) if (c is T t && !c.destroyed) yield return t;
        foreach (var child in tr.children.ToArray())
            foreach (var t in child.go.InTree<T>()) yield return t;
    }

    public T GetComponentInParent<T>()
    {
        for (var t = tr; t != null; t = t.parentT)
            if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
        return default;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // Adds the [RequireComponent] ones first; Awake/OnEnable run at once when active.
    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform)) return tr;
        if (type == typeof(RectTransform)) { if (!(tr is RectTransform)) ReplaceTransform(); return tr; }
        for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            foreach (var rc in t.GetCustomAttributes<RequireComponent>(false))
            {
                // Only the first type of each [RequireComponent] is added here, whereas Unity also
                // adds the second and third types the attribute can name.
                var req = rc.m_Type0;
                if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            }
        var c = (Component)Activator.CreateInstance(type, true);
        Attach(c);
        Engine.ComponentAdded(c);
        return c;
    }

    internal void ReplaceTransform()
    {
        var old = tr;
        var rt = new RectTransform { go = this, isAsset = isAsset, parentT = old.parentT };
        rt.CopyFrom(old);
        comps[comps.IndexOf(old)] = rt;
        if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
        rt.children.AddRange(old.children);
        foreach (var ch in rt.children) ch.parentT = rt;
        old.destroyed = true;
        tr = rt;
    }

    // The first active GameObject with that name (a path "a/b" looks from root a).
    public static GameObject Find(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        if (name.Contains("/"))
        {
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in Engine.SceneObjects())
                if (go.tr.parentT == null && go.name == parts[0] && go.activeInHierarchy)
                {
                    var f = go.tr.Find(parts[1]);
                    if (f != null && f.go.activeInHierarchy) return f.go;
                }
            return null;
        }
        foreach (var go in Engine.SceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
        return null;
    }

    public static GameObject[] FindGameObjectsWithTag(string tag) =>
        Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

    // Calls the method (any visibility, no parameter or one) on each MonoBehaviour.
    internal void SendMessageToAll(string method, object arg)
    {
        foreach (var c in comps.ToArray())
            if (c is MonoBehaviour mb && !mb.destroyed) Engine.CallMessage(mb, method, arg);
    }
}
