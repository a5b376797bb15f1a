/*
 * Fades every CanvasGroup in _canvasGroup between _unglowAlpha and _glowAlpha as the item is
 * hovered, selected or deselected. The changes come from EventSystem callbacks and from
 * IVIRInputManager events. The _isSelected flag decides whether pointer exit may dim the item and
 * which alpha OnEnable restores.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[DefaultExecutionOrder(-10)]
public class IVCanvasGroupAnim : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    ISelectHandler,
    IDeselectHandler
{
    [SerializeField] CanvasGroup[] _canvasGroup;
    [SerializeField] float _glowAlpha = 1.0f;
    [SerializeField] float _unglowAlpha = 0.6f;
    [SerializeField] bool _isSelected = false;
    public bool IsSelected
    {
        set { _isSelected = value; if (value) OnSelect(null); else OnDeselect(null); }
        get { return _isSelected; }
    }

    /// <summary>
    /// The listener stays registered for the component's whole lifetime, so events also arrive
    /// while the object is inactive; OnIMEventDelegate checks activeSelf for that reason.
    /// </summary>
    void Awake()
    {
        IVIRInputManager.AddListener(OnIMEventDelegate);
    }
    void OnDestroy()
    {
        IVIRInputManager.RemoveListener(OnIMEventDelegate);
    }

    public void OnEnable()
    {
        ChangeAlpha(_isSelected? _glowAlpha : _unglowAlpha);
    }
    void OnDisable()
    {
        // Disabling clears selection, so OnEnable shows the glow only for a value set in the
        // inspector or set through IsSelected while disabled.
        OnDeselect(null);
    }
    public void OnDeselect(BaseEventData eventData)
    {
        ChangeAlpha(_unglowAlpha);
        _isSelected = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ChangeAlpha(_glowAlpha);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // A selected item keeps its glow when the pointer leaves.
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
        for (int i = 0; i < _canvasGroup.Length; i++)
        {
            _canvasGroup[i].alpha = alpha;
        }
    }

    private void OnIMEventDelegate(IVIRInputManager.IREvent eventID, IVIRInputManager.IRAction action)
    {
        if (gameObject.activeSelf)
        {
            if (eventID == IVIRInputManager.IREvent.Back)
                OnDeselect(null);
            if (eventID == IVIRInputManager.IREvent.Select)
            {
                // A Select press makes only the object the EventSystem has selected glow, and
                // every other active listener is dimmed.
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == gameObject) //mouse hackCode
                    OnSelect(null);
                else
                    OnDeselect(null);
            }
        }
    }
}
