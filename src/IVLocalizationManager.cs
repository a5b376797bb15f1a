using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds the English text table, loaded once as a TextAsset (one JSON object of key to text).
/// </summary>
public class IVLocalizationManager : SingletonMonoBehaviour<IVLocalizationManager>
{
    #region Fields
    private const string TABLE_KEY = "localization_english";

    private Dictionary<string, string> _table = new Dictionary<string, string>();

    /// <summary>
    /// True once the table is loaded.
    /// </summary>
    public bool Localized { get; private set; }
    #endregion

    #region Unity Methods
    protected override void OnAwake()
    {
        base.OnAwake();
        StartCoroutine(LoadTable());
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// The table's text for the key; a key missing from the table is shown as it is.
    /// </summary>
    public string GetText(string key)
    {
        if (key != null && _table.TryGetValue(key, out string text))
        {
            return text;
        }
        return key;
    }
    #endregion

    #region Private Methods
    private IEnumerator LoadTable()
    {
        // A failed load opens the error popup; retry loads the table again.
        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<TextAsset>(TABLE_KEY, true, asset =>
        {
            _table = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) ?? new Dictionary<string, string>();
            Localized = true;
        }, new IVRetryCallback(() => StartCoroutine(LoadTable()), IVRetryCallback.QuitType.Quit)));
    }
    #endregion
}
