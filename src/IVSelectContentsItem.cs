/*
 * Sets the item's title and puts its toggle in the given group, making it exclusive with the
 * group's other toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IVSelectContentsItem : MonoBehaviour
{
    [SerializeField]
    private Toggle               _toggle;
    [SerializeField]
    private TextMeshProUGUI      _titleText;

    public void Set(string title, ToggleGroup toggleGroup)
    {
        _titleText.text = title;
        _toggle.group = toggleGroup;
    }
}
