using UnityEngine;

/// <summary>
/// Base for the game's managers: one live instance per type, kept across scene loads.
/// Instance finds it in the scene or creates it on a new GameObject named after the type.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    #region static
    private static T _instance;

    /// <summary>
    /// True once the application quits; managers ignore calls then, and Instance gives null so
    /// nothing is created during shutdown.
    /// </summary>
    protected static bool Quitting { get; private set; }

    /// <summary>
    /// The live instance: the one found in the scene, or a new one on its own GameObject.
    /// Null while quitting.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (Quitting) return null;

            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            if (_instance == null)
            {
                // AddComponent runs Awake at once, which registers the new instance.
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }
    #endregion

    #region unity
    /// <summary>
    /// Keeps the first instance and destroys any later one with its GameObject.
    /// </summary>
    protected void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this as T;
        // A new live instance means the application runs again (a host restart in tests).
        Quitting = false;
        DontDestroyOnLoad(gameObject);
        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnApplicationQuit()
    {
        Quitting = true;
    }
    #endregion
}
