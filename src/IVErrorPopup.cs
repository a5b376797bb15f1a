using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an error; retry answers true, quit answers false.
/// </summary>
public class IVErrorPopup : IVBasePopup<bool>
{
    #region Fields
    [SerializeField]
    private TMP_Text _messageText;
    [SerializeField]
    private Button _retryButton;
    [SerializeField]
    private Button _quitButton;
    #endregion

    #region Unity Methods
    private void Awake()
    {
        _retryButton.onClick.AddListener(() => Answer(true));
        _quitButton.onClick.AddListener(() => Answer(false));
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Shows the error's text, and logs it.
    /// </summary>
    public void Set(IVException e)
    {
        _messageText.text = e.Message;
        Debug.Log($"Error popup: {e.Message}");
    }
    #endregion
}
