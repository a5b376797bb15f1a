/*
 * Scrolls the ScrollRect on the same object with the mouse wheel while the pointer is over it; the
 * pointer enter and exit callbacks track whether it is.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class IVMouseScrollHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float _scrollSpeed = 0.5f;

    private ScrollRect _scrollRect;
    private bool _isMouseOver;

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
    }

    private void Update()
    {
        if(_isMouseOver && _scrollRect != null)
        {
            float scroll = Input.GetAxis("Mouse ScrollWheel");

            if(scroll != 0f)
            {
                // Vertical scrolling wins when both axes are enabled. With _scrollSpeed 0.5, a
                // wheel reading of 0.1 moves the normalized position by 0.05.
                if (_scrollRect.vertical)
                {
                    _scrollRect.verticalNormalizedPosition += scroll * _scrollSpeed;
                }
                else if(_scrollRect.horizontal)
                {
                    // The value is subtracted, so turning the wheel forward moves toward the left
                    // end.
                    _scrollRect.horizontalNormalizedPosition -= scroll * _scrollSpeed;
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isMouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isMouseOver = false;
    }
}
