using TMPro;
using UnityEngine;

/// <summary>
/// Sits beside a TMP text and fills it, as it is or from the localisation table by key.
/// </summary>
public class IVLocalizedText : MonoBehaviour
{
    #region Fields
    private TMP_Text _tmpText;

    private TMP_Text TmpText
    {
        get
        {
            if (_tmpText == null)
            {
                _tmpText = GetComponent<TMP_Text>();
            }
            return _tmpText;
        }
    }

    /// <summary>
    /// The text shown, set as it is (no table look-up).
    /// </summary>
    public string text
    {
        get { return TmpText.text; }
        set { TmpText.text = value; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Shows the table's text for the key.
    /// </summary>
    public void UpdateLocalizeKey(string key)
    {
        text = IVLocalizationManager.Instance.GetText(key);
    }
    #endregion
}
