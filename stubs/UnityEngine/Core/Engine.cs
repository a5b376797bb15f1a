// Stand-in for the Unity engine (not Unity's code): inner state, life cycle, player loop, destroy, clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace UnityEngine;

internal static class Engine
{
    internal static int assetDepth, buildDepth;
    internal static bool inFrame, quitSent;
    internal static SceneData buildScene;

    internal static readonly List<GameObject> objects = new(); // creation order
    internal static readonly List<MonoBehaviour> behaviours = new();
    static MonoBehaviour[] sorted; static bool sortedDirty = true;
    internal static readonly List<MonoBehaviour> buildPending = new(), startPending = new();
    internal static readonly List<Object> destroyQueue = new();
    internal static readonly List<ScriptableObject> scriptables = new();

    internal static readonly Dictionary<string, Action> sceneBuilders = new();
    internal static readonly List<string> sceneOrder = new();
    internal static readonly Dictionary<string, Object> resources = new();
    internal static readonly Dictionary<object, object> addressables = new();
    internal static readonly List<AddrOp> addrPending = new();
    internal static readonly Dictionary<object, int[]> addrCounts = new();

    internal static void CountAddressable(object key, int delta)
    {
        if (key != null) (addrCounts.TryGetValue(key, out var c) ? c : addrCounts[key] = new int[2])[delta > 0 ? 0 : 1]++;
    }

    internal static void Register(GameObject go)
    {
        if (go.isAsset) return;
        go.sceneData = buildScene ?? SceneManager.Active;
        objects.Add(go);
    }

    internal static IEnumerable<GameObject> SceneObjects()
    {
        for (int i = 0; i < objects.Count; i++) { var g = objects[i]; if (!g.destroyed) yield return g; }
    }

    static readonly Dictionary<Type, int> orders = new();
    static void RegisterBehaviour(MonoBehaviour mb)
    {
        if (!orders.TryGetValue(mb.GetType(), out int o))
            orders[mb.GetType()] = o = mb.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
        mb.order = o;
        if (mb.isAsset) return;
        behaviours.Add(mb);
        sortedDirty = true;
    }

    static MonoBehaviour[] Sorted()
    {
        if (sortedDirty)
        {
            behaviours.RemoveAll(b => b.destroyed);
            // Scripts with equal execution order run by ascending id here, a fixed order that
            // Unity does not promise.
            sorted = behaviours.OrderBy(b => b.order).ThenBy(b => b.id).ToArray();
            sortedDirty = false;
        }
        return sorted;
    }

    static List<MonoBehaviour> SortList(IEnumerable<MonoBehaviour> l) => l.OrderBy(b => b.order).ThenBy(b => b.id).ToList();

    internal static void ComponentAdded(Component c)
    {
        if (!(c is MonoBehaviour mb)) return;
        RegisterBehaviour(mb);
        if (mb.isAsset) return;
        if (buildDepth > 0) { mb.deferred = true; buildPending.Add(mb); return; }
        if (mb.go.activeInHierarchy) RunActivation(new List<MonoBehaviour> { mb });
    }

    static List<MonoBehaviour> Collect(GameObject go, List<MonoBehaviour> into, bool activeOnly)
    {
        foreach (var c in go.comps) if (c is MonoBehaviour mb && !mb.destroyed) into.Add(mb);
        foreach (var ch in go.tr.children.ToArray())
            if (!activeOnly || ch.go.activeSelfFlag) Collect(ch.go, into, activeOnly);
        return into;
    }

    internal static void Activated(GameObject go)
    {
        if (go.isAsset) return;
        RunActivation(Collect(go, new(), true));
    }

    // Awake (once) then OnEnable for each script, in execution order.
    static void RunActivation(List<MonoBehaviour> list)
    {
        foreach (var mb in SortList(list))
        {
            if (mb.destroyed || mb.deferred || mb.isAsset || !mb.go.activeInHierarchy) continue;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.destroyed && mb.enabledFlag && !mb.live && mb.go.activeInHierarchy) MakeLive(mb);
        }
    }

    static void MakeLive(MonoBehaviour mb)
    {
        mb.live = true;
        if (!mb.started) startPending.Add(mb);
        Call(mb, "OnEnable");
    }

    static void MakeDead(MonoBehaviour mb)
    {
        if (!mb.live) return;
        mb.live = false;
        Call(mb, "OnDisable");
    }

    internal static void Deactivated(GameObject go)
    {
        if (go.isAsset) return;
        var l = Collect(go, new(), false);
        foreach (var mb in l) MakeDead(mb);
        foreach (var mb in l) Coroutines.StopAll(mb);
    }

    internal static void EnabledChanged(MonoBehaviour mb)
    {
        if (mb.deferred || mb.isAsset || !mb.awoken || mb.destroyed) return;
        if (mb.enabledFlag && !mb.live && mb.go.activeInHierarchy) MakeLive(mb);
        else if (!mb.enabledFlag) MakeDead(mb);
    }

    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // The most derived instance method of that name and parameter count (any visibility).
    internal static MethodInfo Find(Type type, string name, int args)
    {
        var key = (type, name, args);
        if (methods.TryGetValue(key, out var m)) return m;
        for (var t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
            m = t.GetMethods(Any).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
        return methods[key] = m;
    }

    static object Call(Object target, string name)
    {
        try { return Find(target.GetType(), name, 0)?.Invoke(target, null); }
        catch (Exception e) { Debug.LogException(e); }
        return null;
    }

    internal static void CallMessage(Object target, string name, object arg)
    {
        var m = Find(target.GetType(), name, 1);
        if (m != null && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
        {
            try { m.Invoke(target, new[] { arg }); }
            catch (Exception e) { Debug.LogException(e); }
            return;
        }
        Call(target, name);
    }

    internal static void Frame()
    {
        if (inFrame) throw new InvalidOperationException("EngineHost.Frame called inside a frame");
        inFrame = true;
        try
        {
            Time.frames++;
            Time.timeD = Time.frames * (double)Time.Step;
            Input.NextFrame();
            var ops = addrPending.ToArray(); addrPending.Clear();
            foreach (var op in ops) op.Complete();

            for (int guard = 0; startPending.Count > 0 && guard < 100; guard++)
            {
                var batch = SortList(startPending); startPending.Clear();
                foreach (var mb in batch)
                {
                    if (mb.destroyed || mb.started || !mb.live) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e && mb.live && !mb.destroyed) mb.StartCoroutine(e);
                }
            }
            // FixedUpdate runs exactly once per frame, before Update, unlike Unity, where the
            // fixed timestep decides how often it runs in a frame, possibly not at all.
            Phase("FixedUpdate");
            Coroutines.RunPhase(Coroutine.Kind.Fixed);
            // Physics steps after the WaitForFixedUpdate coroutines have resumed, unlike Unity,
            // which resumes them after the physics update.
            try { Physics.Simulate(); } catch (Exception e) { Debug.LogException(e); }
            Phase("Update");
            Coroutines.RunPhase(Coroutine.Kind.NextFrame);
            Phase("LateUpdate");
            Canvas.SendWillRenderCanvases();
            Coroutines.RunPhase(Coroutine.Kind.EndOfFrame);
            // Objects queued for destruction during this frame go only here, after end-of-frame
            // coroutines have run, so those of a script destroyed in Update still resume, unlike
            // Unity, which destroys before rendering and so before WaitForEndOfFrame resumes.
            ProcessDestroys();
            SceneManager.RunPending();
            ProcessDestroys();
            Screen.ApplyPending();
        }
        finally { inFrame = false; }
    }

    static void Phase(string name)
    {
        foreach (var mb in Sorted())
        {
            if (!mb.destroyed && mb.live && mb.started) Call(mb, name);
        }
    }

    internal static void ProcessDestroys()
    {
        for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++)
        {
            var q = destroyQueue.ToArray(); destroyQueue.Clear();
            foreach (var o in q) if (!o.destroyed) DestroyNow(o);
        }
    }

    internal static void DestroyNow(Object o)
    {
        if (o.destroyed) return;
        o.destroyQueued = true;
        if (o is GameObject go)
        {
            var gos = new List<GameObject>();
            void Walk(GameObject g) { gos.Add(g); foreach (var ch in g.tr.children.ToArray()) Walk(ch.go); }
            Walk(go);
            foreach (var g in gos) g.destroyQueued = true;
            var mbs = Collect(go, new(), false);
            foreach (var mb in mbs) { Coroutines.StopAll(mb); MakeDead(mb); }
            foreach (var mb in mbs) if (mb.awoken && !mb.destroyCalled) { mb.destroyCalled = true; Call(mb, "OnDestroy"); }
            foreach (var g in gos)
            {
                foreach (var c in g.comps) c.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            go.tr.parentT?.children.Remove(go.tr);
            sortedDirty = true;
        }
        else if (o is Transform t)
        {
            o.destroyQueued = false;
            Debug.LogError($"Destroying the transform component of '{t.name}' is not permitted; destroy the GameObject instead.");
        }
        else if (o is Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                MakeDead(mb);
                if (mb.awoken && !mb.destroyCalled) { mb.destroyCalled = true; Call(mb, "OnDestroy"); }
                sortedDirty = true;
            }
            c.destroyed = true;
            c.go?.comps.Remove(c);
        }
        else
        {
            if (o is ScriptableObject so) { Call(so, "OnDisable"); Call(so, "OnDestroy"); scriptables.Remove(so); }
            o.destroyed = true;
        }
    }

    internal static void Build(Action a)
    {
        buildDepth++;
        try { a?.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        finally { buildDepth--; }
        if (buildDepth == 0)
        {
            var list = buildPending.ToList(); buildPending.Clear();
            foreach (var mb in list) mb.deferred = false;
            RunActivation(list);
        }
    }

    internal static void BuildInto(SceneData s, Action builder)
    {
        var prev = buildScene;
        buildScene = s;
        try { Build(builder); } finally { buildScene = prev; }
    }

    internal static void SendQuit()
    {
        if (quitSent) return;
        quitSent = true;
        foreach (var mb in Sorted())
            if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) Call(mb, "OnApplicationQuit");
    }

    internal static void DestroyAll()
    {
        foreach (var go in objects.Where(g => g.tr.parentT == null).ToArray()) DestroyNow(go);
        foreach (var so in scriptables.ToArray()) DestroyNow(so);
        ProcessDestroys();
    }

    internal static void Reset()
    {
        DestroyAll();
        DestroyAll(); // objects made by OnDestroy handlers (a singleton looked up again)
        objects.Clear(); behaviours.Clear(); sortedDirty = true; buildPending.Clear(); startPending.Clear();
        destroyQueue.Clear(); scriptables.Clear();
        addrPending.Clear(); addrCounts.Clear();
        Coroutines.Clear();
        SceneManager.Reset();
        Input.Clear();
        Time.frames = 0; Time.timeD = 0;
        quitSent = false; Application.quitRequested = false;
        assetDepth = buildDepth = 0; buildScene = null; inFrame = false;
    }

    static readonly HashSet<Type> baseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

    internal static Object Clone(Object original, Transform parent)
    {
        if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject src = original as GameObject ?? (original as Component)?.go;
        if (src == null)
        {
            var copy = (Object)New(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so && !so.isAsset) scriptables.Add(so);
            return copy;
        }

        var gos = new List<GameObject>();
        void Walk(GameObject g) { gos.Add(g); foreach (var ch in g.tr.children) Walk(ch.go); }
        Walk(src);
        foreach (var s in gos)
        {
            var n = new GameObject(s.name);
            if (s.tr is RectTransform) n.ReplaceTransform();
            n.activeSelfFlag = s.activeSelfFlag; n.layer = s.layer; n.tag = s.tag;
            n.tr.CopyFrom(s.tr);
            CopyFields(s.tr, n.tr, map, typeof(Transform));
            map[s] = n; map[s.tr] = n.tr;
            foreach (var c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)New(c.GetType());
                n.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
            }
        }
        foreach (var s in gos)
        {
            var n = (GameObject)map[s];
            foreach (var c in s.comps) if (!(c is Transform) && map.TryGetValue(c, out var nc)) CopyFields(c, nc, map);
            if (s != src) { var np = (Transform)map[s.tr.parentT]; n.tr.parentT = np; np.children.Add(n.tr); }
        }
        var root = (GameObject)map[src];
        root.name = src.name + "(Clone)";
        if (parent != null)
        {
            root.tr.parentT = parent; parent.children.Add(root.tr);
            if (!root.isAsset) root.SetScene(parent.go.sceneData);
        }
        var mbs = new List<MonoBehaviour>();
        foreach (var s in gos) foreach (var c in ((GameObject)map[s]).comps) if (c is MonoBehaviour mb) { RegisterBehaviour(mb); mbs.Add(mb); }
        if (!root.isAsset)
        {
            if (buildDepth > 0) foreach (var mb in mbs) { mb.deferred = true; buildPending.Add(mb); }
            else if (root.activeInHierarchy) Activated(root);
        }
        return (Object)map[original];
    }

    static object New(Type t)
    {
        try { return Activator.CreateInstance(t, true); }
        catch (MissingMethodException)
        {
            var o = RuntimeHelpers.GetUninitializedObject(t);
            if (o is Object uo) { uo.id = Object.NextId(); uo.isAsset = assetDepth > 0; }
            return o;
        }
    }

    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();

    static FieldInfo[] Fields(Type type, Type stop)
    {
        if (fieldCache.TryGetValue(type, out var f) && stop == null) return f;
        var list = new List<FieldInfo>();
        // Every instance field of any visibility is collected, serialized or not, so Clone copies
        // them all, unlike Unity's Instantiate, which copies only serialized fields and leaves the
        // rest at their initial values.
        for (var t = type; t != null && t != stop && !baseTypes.Contains(t) && t != typeof(object); t = t.BaseType)
            list.AddRange(t.GetFields(Any));
        var arr = list.ToArray();
        if (stop == null) fieldCache[type] = arr;
        return arr;
    }

    static void CopyFields(object from, object to, Dictionary<object, object> map, Type stop = null)
    {
        foreach (var f in Fields(from.GetType(), stop)) f.SetValue(to, Remap(f.GetValue(from), map));
    }

    // Tree objects map to their copies; arrays, collections, [Serializable] classes are copied.
    static object Remap(object v, Dictionary<object, object> map)
    {
        if (v == null) return null;
        var t = v.GetType();
        // Structs are returned as they are, so a reference to a cloned tree object inside a struct
        // field still points at the original, unlike Unity, which remaps such references.
        if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
        if (map.TryGetValue(v, out var m)) return m;
        if (v is Object) return v;
        if (v is Delegate d) return RemapDelegate(d, map);
        if (v is Array a)
        {
            var na = Array.CreateInstance(t.GetElementType(), a.Length);
            map[v] = na;
            for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
            return na;
        }
        // Dictionaries are copied with remapped keys and values, unlike Unity, which does not
        // serialize them.
        if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
        {
            var nd = (IDictionary)Activator.CreateInstance(t);
            map[v] = nd;
            foreach (DictionaryEntry e in dict) nd[Remap(e.Key, map)] = Remap(e.Value, map);
            return nd;
        }
        if (t.IsGenericType && t.Namespace == "System.Collections.Generic" && v is IEnumerable en && t.GetConstructor(Type.EmptyTypes) != null)
        {
            var add = t.GetMethod("Add", new[] { t.GetGenericArguments()[0] });
            if (add != null)
            {
                var nl = Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var item in en) add.Invoke(nl, new[] { Remap(item, map) });
                return nl;
            }
            // Queue, Stack and LinkedList have no public Add(T) and land here, so the clone shares
            // the original's instance, unlike Unity, which does not serialize such collections.
            return v;
        }
#pragma warning disable SYSLIB0050
        if (v is UnityEventBase || (t.Attributes & TypeAttributes.Serializable) != 0 && t.IsClass && !(t.Namespace ?? "").StartsWith("System"))
        {
            var nc = RuntimeHelpers.GetUninitializedObject(t);
            // Mapping the copy first makes two fields that hold one instance still share one copy,
            // unlike Unity, which serializes such classes inline and gives each field its own.
            map[v] = nc;
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Any)) f.SetValue(nc, Remap(f.GetValue(v), map));
            return nc;
        }
        return v;
    }

    static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
    {
        Delegate result = null;
        foreach (var one in d.GetInvocationList())
        {
            var nd = one;
            // Delegates are kept, and each one aimed at a cloned tree object is pointed at its
            // copy, unlike Unity, which does not serialize delegates.
            if (one.Target is Object o && map.TryGetValue(o, out var nt))
                nd = Delegate.CreateDelegate(one.GetType(), nt, one.Method);
            result = Delegate.Combine(result, nd);
        }
        return result;
    }
}
