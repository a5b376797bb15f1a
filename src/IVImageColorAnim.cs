/*
 * Tints every Image in _images with one of three colours: _unGlowColor at rest, _glowColor while
 * hovered and _selectedColor while selected through the EventSystem. The _isSelected flag stops
 * hover from overwriting the selected colour, and it is cleared on disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DefaultExecutionOrder(-10)]
public class IVImageColorAnim : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    ISelectHandler,
    IDeselectHandler
{
    [SerializeField] Image[] _images;
    [SerializeField] Color32 _glowColor = IVGlobalConstants.IV_COLOR_GREEN;
    [SerializeField] Color32 _unGlowColor = IVGlobalConstants.IV_COLOR_LIGHT_GREEN;
    [SerializeField] Color32 _selectedColor = IVGlobalConstants.IV_COLOR_ACCENT_GREEN;
    [SerializeField] bool _isSelected = false;
    public bool IsSelected
    {
        set { _isSelected = value; if (value) OnSelect(null); else OnDeselect(null); }
        get { return _isSelected; }
    }

    /// <summary>
    /// An item enabled already selected shows the selected colour.
    /// </summary>
    void OnEnable()
    {
        if (_isSelected)
            ChangeColor(_selectedColor);
        else
            ChangeColor(_unGlowColor);
    }
    void OnDisable()
    {
        // Disabling resets the tint and the selection, so the item comes back unselected.
        OnDeselect(null);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        ChangeColor(_unGlowColor);
        _isSelected = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hover colour is skipped on a selected item so the selected colour stays visible.
        if(!_isSelected) ChangeColor(_glowColor);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_isSelected)
        {
            ChangeColor(_unGlowColor);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        ChangeColor(_selectedColor);
        _isSelected = true;
    }

    private void ChangeColor(Color32 color)
    {
        for (int i = 0; i < _images.Length; i++)
        {
            // Every image gets the same colour; an empty array changes nothing.
            _images[i].color = color;
        }
    }
}
