// Stand-in for the Unity engine (not Unity's code): Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject go;

    public Transform transform => go?.tr;
    public GameObject gameObject => go;
    public string tag => go.tag;
    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    internal bool enabledFlag = true;

    public bool enabled
    {
        get => enabledFlag;
        set
        {
            if (enabledFlag == value) return;
            enabledFlag = value;
            if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, live, started, deferred, destroyCalled;
    internal int order;

    // Runs to the first yield at once, then in the player loop.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (go == null || !go.activeInHierarchy || destroyed)
        {
            Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
            return null;
        }
        return Coroutines.Start(this, routine);
    }

    /// <summary>
    /// Only a Coroutine handle can be stopped here, and there is no StopAllCoroutines; Unity also
    /// takes the IEnumerator or the method name.
    /// </summary>
    public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
}

public class ScriptableObject : Object
{
    // Calls its Awake and OnEnable (if it has them).
    public static T CreateInstance<T>() where T : ScriptableObject
    {
        var so = (T)Activator.CreateInstance(typeof(T), true);
        if (!so.isAsset) Engine.scriptables.Add(so);
        Engine.CallMessage(so, "Awake", null);
        Engine.CallMessage(so, "OnEnable", null);
        return so;
    }
}
