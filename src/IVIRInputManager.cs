using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The IR remote: it types arrow, enter and escape keys, which Update turns into remote events.
/// </summary>
public class IVIRInputManager : SingletonMonoBehaviour<IVIRInputManager>
{
    #region Types
    public enum IREvent
    {
        Up,
        Down,
        Left,
        Right,
        Select,
        Back,
    }

    public enum IRAction
    {
        None = 0,
        Pressed,
    }
    #endregion

    #region Fields
    private static readonly (KeyCode key, IREvent irEvent)[] KEY_MAP =
    {
        (KeyCode.UpArrow, IREvent.Up),
        (KeyCode.DownArrow, IREvent.Down),
        (KeyCode.LeftArrow, IREvent.Left),
        (KeyCode.RightArrow, IREvent.Right),
        (KeyCode.Return, IREvent.Select),
        (KeyCode.KeypadEnter, IREvent.Select),
        (KeyCode.Escape, IREvent.Back),
    };

    private readonly UnityEvent<IREvent, IRAction> _irEvent = new UnityEvent<IREvent, IRAction>();
    #endregion

    #region Public Methods
    /// <summary>
    /// Listens to the remote; the manager is created if there is none yet.
    /// </summary>
    public static void AddListener(UnityAction<IREvent, IRAction> action)
    {
        if (Quitting) { return; }
        Instance._irEvent.AddListener(action);
    }

    public static void RemoveListener(UnityAction<IREvent, IRAction> action)
    {
        if (Quitting) { return; }
        Instance._irEvent.RemoveListener(action);
    }
    #endregion

    #region Unity Methods
    private void Update()
    {
        for (int i = 0; i < KEY_MAP.Length; i++)
        {
            if (Input.GetKeyDown(KEY_MAP[i].key))
            {
                _irEvent.Invoke(KEY_MAP[i].irEvent, IRAction.Pressed);
            }
        }
    }
    #endregion
}
