/*
 * Sets a localized title, an initial state and a group for one radio option.
 */
using UnityEngine.UI;
using UnityEngine;

public class IVSelectOptionRadioToggle : MonoBehaviour
{
    [SerializeField]
    private IVLocalizedText _title;
    [SerializeField]
    private Toggle      _toggle;

    public void Set(string title, bool isOn,  ToggleGroup toggleGroup, System.Action callback = null)
    {
        _title.text     = title;
        _toggle.isOn    = isOn;
        _toggle.group   = toggleGroup;
        // isOn is set before this listener is added, so the initial value doesn't fire it.
        // Afterwards it fires on every change, on or off, and each Set call adds another listener.
        _toggle.onValueChanged.AddListener((v) => { callback?.Invoke(); });
    }
}
