using System;
using UnityEngine;

/// <summary>
/// A popup that answers with a value of T. IVPopupManager creates it, puts it on its stack and
/// shows it; answering calls the callback once and closes the popup.
/// </summary>
public class IVBasePopup<T> : MonoBehaviour, IClose
{
    #region Fields
    private Action<T> _callback;
    private bool _answered;
    private bool _closed;
    #endregion

    #region Public Methods
    public void SetCallback(Action<T> callback)
    {
        _callback = callback;
    }

    /// <summary>
    /// Shows the popup; nothing when it was closed before being shown.
    /// </summary>
    public virtual void Show()
    {
        if (this == null || _closed)
            return;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaves the popup stack and destroys the popup, without answering.
    /// </summary>
    public virtual void Close()
    {
        if (_closed)
            return;

        _closed = true;
        IVPopupManager.Instance?.PopPopup(this);
        Destroy(gameObject);
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Closes the popup, then calls the callback with the answer; later answers are ignored.
    /// </summary>
    protected void Answer(T value)
    {
        if (_answered)
            return;

        _answered = true;
        Close();
        _callback?.Invoke(value);
    }
    #endregion
}
