/*
 * Fades the alpha of every Image in _images between _unglowAlpha and _glowAlpha on hover and
 * EventSystem selection, keeping each image's RGB. An IVIRInputManager Back event dims the images
 * while the object is active. _isSelected decides whether pointer exit dims the images and which
 * alpha OnEnable restores.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IVImageGlowAnim : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    ISelectHandler,
    IDeselectHandler
{
    [SerializeField] float _glowAlpha = 1.0f;
    [SerializeField] float _unglowAlpha = 0.7f;
    [SerializeField] Image[] _images;
    [SerializeField] bool _isSelected = false;
    public bool IsSelected
    {
        set { _isSelected = value; if (value) OnSelect(null); else OnDeselect(null); }
        get { return _isSelected; }
    }

    void Awake()
    {
        // The listener is registered for the component's whole lifetime, so the handler also runs
        // while the object is inactive and checks activeSelf.
        IVIRInputManager.AddListener(OnIMEventDelegate);
    }
    void OnDestroy()
    {
        IVIRInputManager.RemoveListener(OnIMEventDelegate);
    }

    void OnEnable()
    {
        ChangeAlpha(_isSelected ? _glowAlpha : _unglowAlpha);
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
        for (int i =0; i<_images.Length; i++)
        {
            Color color = _images[i].color;
            color.a = alpha;
            _images[i].color = color;
        }
    }

    void OnIMEventDelegate(IVIRInputManager.IREvent eventID, IVIRInputManager.IRAction action)
    {
        if (gameObject.activeSelf)
        {
            // Back only dims the images; _isSelected is left as it was, so a later pointer exit or
            // re-enable still follows the old flag.
            if (eventID == IVIRInputManager.IREvent.Back)
                ChangeAlpha(_unglowAlpha);
        }
    }
}
