// Stand-in for the Unity engine (not Unity's code): Object (destroyed == null), Destroy, Instantiate, Find.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    static int nextId;
    internal int id = ++nextId; // also creation order
    internal static int NextId() => ++nextId;
    internal bool destroyed, destroyQueued;
    internal bool isAsset; // made inside EngineHost.CreateAsset / AsAsset
    string _name = "";

    public Object() { if (Engine.assetDepth > 0) isAsset = true; }

    public string name
    {
        get => this is Component c && c.go != null ? c.go.name : _name;
        set { if (this is Component c && c.go != null) c.go.name = value; else _name = value ?? ""; }
    }

    public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";
    public override int GetHashCode() => id;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

    internal static bool IsNull(Object o) => o is null || o.destroyed;

    public static bool operator ==(Object a, Object b)
    {
        bool an = IsNull(a), bn = IsNull(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    // At the end of the frame (a GameObject with its whole tree).
    public static void Destroy(Object obj)
    {
        if (IsNull(obj) || obj.destroyQueued) return;
        obj.destroyQueued = true;
        Engine.destroyQueue.Add(obj);
    }

    // Moves the root of the object's tree to the DontDestroyOnLoad scene (build index -1).
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.go;
        // A child's whole tree is moved here by its root, while Unity applies DontDestroyOnLoad
        // only to root GameObjects and warns for others.
        if (!IsNull(go) && !go.isAsset) go.tr.root.go.SetScene(SceneManagement.SceneData.DontDestroy);
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

    static IEnumerable<T> Found<T>(bool includeInactive) where T : Object
    {
        if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
        {
            foreach (var go in Engine.SceneObjects())
                if (includeInactive || go.activeInHierarchy) yield return go as T;
            if (typeof(T) == typeof(GameObject)) yield break;
        }
        var objs = Engine.objects;
        for (int i = 0; i < objs.Count; i++)
        {
            var go = objs[i];
            if (go.destroyed || !includeInactive && !go.activeInHierarchy) continue;
            var cs = go.comps;
            for (int j = 0; j < cs.Count; j++)
                if (cs[j] is T t && !cs[j].destroyed) yield return t;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(Object))
            foreach (var so in Engine.scriptables.ToArray())
                if (!so.destroyed && so is T t) yield return t;
    }

    public static T FindObjectOfType<T>() where T : Object => Found<T>(false).FirstOrDefault();
    public static T FindObjectOfType<T>(bool includeInactive) where T : Object => Found<T>(includeInactive).FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => Found<T>(false).ToArray();
    /// <summary>
    /// Gives the same first match as FindObjectOfType in this stub; Unity makes no promise about
    /// which matching object it returns.
    /// </summary>
    public static T FindAnyObjectByType<T>() where T : Object => Found<T>(false).FirstOrDefault();
    public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => Found<T>(findObjectsInactive == FindObjectsInactive.Include).FirstOrDefault();
}
