// Stand-in for the third-party main-thread dispatcher script; written from the callers. Actions
// enqueued from any thread run on the main thread in this component's Update, in order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher _instance;
    private readonly Queue<Action> _queue = new Queue<Action>();

    /// <summary>The live dispatcher: the one in the scene, else a new one (kept across scenes).</summary>
    public static UnityMainThreadDispatcher Instance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<UnityMainThreadDispatcher>();
            if (_instance == null)
                _instance = new GameObject(nameof(UnityMainThreadDispatcher)).AddComponent<UnityMainThreadDispatcher>();
        }
        return _instance;
    }

    public void Enqueue(Action action)
    {
        lock (_queue) _queue.Enqueue(action);
    }

    private void Awake()
    {
        if (_instance == null) _instance = this;
        if (_instance == this) DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        Action[] actions;
        lock (_queue)
        {
            actions = _queue.ToArray();
            _queue.Clear();
        }
        foreach (var action in actions)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    private void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }
}
