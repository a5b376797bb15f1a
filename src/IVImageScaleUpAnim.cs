/*
 * Enlarges every Image in _images by _scaleSize on hover or selection and returns it to its
 * starting scale otherwise, driven by EventSystem callbacks and IVIRInputManager events. Awake
 * stores each image's original localScale, and ScaleUp and ScaleDown always work from that copy,
 * so repeated calls never compound. _isSelected keeps a selected image enlarged after the pointer
 * leaves and picks the scale OnEnable applies.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IVImageScaleUpAnim : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    ISelectHandler,
    IDeselectHandler
{
    [SerializeField] Image[] _images;
    private Vector3[] originScale;
    [SerializeField] float _scaleSize = 1.2f;
    [SerializeField] bool _isSelected = false;
    public bool IsSelected
    {
        set { _isSelected = value; if (value) OnSelect(null); else OnDeselect(null); }
        get { return _isSelected; }
    }

    void Awake()
    {
        // The array is sized from _images here, so the two arrays stay index-aligned only while
        // _images is not replaced later.
        originScale = new Vector3[_images.Length];

        for (int i = 0; i < _images.Length; i++)
        {
            originScale[i] = _images[i].GetComponent<RectTransform>().localScale;
        }
        IVIRInputManager.AddListener(OnIMEventDelegate);
    }

    void OnDestroy()
    {
        IVIRInputManager.RemoveListener(OnIMEventDelegate);
    }

    public void OnEnable()
    {
        if (_isSelected)
            ScaleUp();
        else
            ScaleDown();
    }

    public void OnPointerEnter(PointerEventData data)
    {
        ScaleUp();
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (!_isSelected)
            ScaleDown();
    }

    public void OnSelect(BaseEventData data)
    {
        ScaleUp();
        _isSelected = true;
    }

    public void OnDeselect(BaseEventData data)
    {
        ScaleDown();
        _isSelected = false;
    }

    public void ScaleUp()
    {
        for (int i = 0; i < _images.Length; i++)
            _images[i].GetComponent<RectTransform>().localScale = originScale[i] * _scaleSize;
    }

    public void ScaleDown()
    {
        for (int i = 0; i < _images.Length; i++)
            _images[i].GetComponent<RectTransform>().localScale = originScale[i];
    }

    private void OnIMEventDelegate(IVIRInputManager.IREvent eventID, IVIRInputManager.IRAction action)
    {
        if (gameObject.activeSelf)
        {
            if (eventID == IVIRInputManager.IREvent.Back)
                OnDeselect(null);
            if (eventID == IVIRInputManager.IREvent.Select)
            {
                // On Select only the EventSystem's selected object scales up; every other active
                // listener scales back down.
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == gameObject) //mouse hackCode
                    OnSelect(null);
                else
                    OnDeselect(null);
            }
        }
    }
}
