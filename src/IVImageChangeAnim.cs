/*
 * Shows an item as highlighted by swapping two sets of images: Glow hides _baseImages and shows
 * _glowImages, and UnGlow does the reverse. Hover and EventSystem selection choose between the
 * two. _isSelected keeps a selected item glowing after the pointer leaves and decides which set
 * OnEnable shows; OnDisable clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DefaultExecutionOrder(-10)]
public class IVImageChangeAnim : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    ISelectHandler,
    IDeselectHandler
{
    [SerializeField] Image[] _baseImages;
    [SerializeField] Image[] _glowImages;
    [SerializeField] bool _isSelected = false;
    public bool IsSelected
    {
        set { _isSelected = value; if (value) OnSelect(null); else OnDeselect(null); }
        get { return _isSelected; }
    }

    void OnEnable()
    {
        if (_isSelected)
            Glow();
        else
            UnGlow();
    }
    void OnDisable()
    {
        OnDeselect(null);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        UnGlow();
        _isSelected = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Glow();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_isSelected)
        {
            UnGlow();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        Glow();
        _isSelected = true;
    }

    private void Glow()
    {
        // Base images are hidden before glow images are shown, so an image listed in both arrays
        // ends up active.
        for (int i = 0; i < _baseImages.Length; i++)
        {
            _baseImages[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _glowImages.Length; i++)
        {
            _glowImages[i].gameObject.SetActive(true);
        }
    }

    private void UnGlow()
    {
        // Here the glow loop runs last, so an image listed in both arrays ends up hidden.
        for (int i = 0; i < _baseImages.Length; i++)
        {
            _baseImages[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < _glowImages.Length; i++)
        {
            _glowImages[i].gameObject.SetActive(false);
        }
    }
}
