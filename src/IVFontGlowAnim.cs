/*
 * Fades the alpha of every TMP_Text in _texts between _unglowAlpha and _glowAlpha on hover,
 * selection and deselection, whether these come from the EventSystem or from IVIRInputManager
 * events. _isSelected decides whether pointer exit may dim the text and which alpha OnEnable
 * restores; OnDisable clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

[DefaultExecutionOrder(-10)]
public class IVFontGlowAnim : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    ISelectHandler,
    IDeselectHandler
{
    [SerializeField] TMP_Text[] _texts;
    [SerializeField] float _glowAlpha = 1.0f;
    [SerializeField] float _unglowAlpha = 0.7f;
    [SerializeField] bool _isSelected = false;
    public bool IsSelected
    {
        set { _isSelected = value; if (value) OnSelect(null); else OnDeselect(null); }
        get { return _isSelected; }
    }

    void Awake()
    {
        // The listener is kept for the component's whole lifetime, so OnIMEvent runs even while
        // the object is inactive and has to check activeSelf.
        IVIRInputManager.AddListener(OnIMEvent);
    }
    void OnDestroy()
    {
        IVIRInputManager.RemoveListener(OnIMEvent);
    }

    void OnEnable()
    {
        ChangeAlpha(_isSelected? _glowAlpha : _unglowAlpha);
    }
    public void OnDeselect(BaseEventData eventData)
    {
        ChangeAlpha(_unglowAlpha);
        _isSelected = false;
    }
    void OnDisable()
    {
        // Leaves the text dimmed and unselected, so re-enabling shows the dim alpha unless
        // selection was set while disabled.
        OnDeselect(null);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ChangeAlpha(_glowAlpha);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_isSelected)
        {
            ChangeAlpha(_unglowAlpha);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        ChangeAlpha(_glowAlpha);
        _isSelected = true;
    }

    private void ChangeAlpha(float alpha)
    {
        for (int i = 0; i < _texts.Length; i++)
        {
            // Color is a struct, so it is copied, its alpha changed and the copy written back; the
            // RGB set on the text stays as it was.
            Color color = _texts[i].color;
            color.a = alpha;
            _texts[i].color = color;
        }
    }

    void OnIMEvent(IVIRInputManager.IREvent eventID, IVIRInputManager.IRAction action)
    {
        if (gameObject.activeSelf)
        {
            if (eventID == IVIRInputManager.IREvent.Back)
                OnDeselect(null);
            if (eventID == IVIRInputManager.IREvent.Select)
            {
                // On Select only the EventSystem's selected object glows; every other active
                // listener is deselected.
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == gameObject) //mouse hackCode
                    OnSelect(null);
                else
                    OnDeselect(null);
            }
        }
    }
}
