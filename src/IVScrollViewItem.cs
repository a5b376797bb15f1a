/*
 * Reports this item's scroll position to the IVScrollRectHelper on its direct parent. EventSystem
 * selection only stores the position, while CallOnSelect also starts the scroll. Without a helper
 * on the parent, both do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class IVScrollViewItem : MonoBehaviour, ISelectHandler
{
    public enum Direction { Horizontal = 0, Vertical }

    [SerializeField] private Direction _direction = Direction.Vertical;

    private RectTransform _rectTransform;
    private IVScrollRectHelper _helper;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _helper = transform.parent.GetComponent<IVScrollRectHelper>();
    }

    public void CallOnSelect()
    {
        if (_helper == null) return;

        var targetPosition = GetTargetPosition();

        _helper.OnItemSelectedScroll(targetPosition);
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (_helper == null) return;

        var targetPosition = GetTargetPosition();

        _helper.OnItemSelected(targetPosition);
    }

    private Vector2 GetTargetPosition()
    {
        // Treats every earlier sibling as the size of this item with no gap. A vertical item 100
        // high at index 3 gives (0, 300), and a horizontal item 200 wide at index 2 gives (-400,
        // 0).
        int siblingIndex = transform.GetSiblingIndex();
        var targetPosition = Vector2.zero;

        if (_direction == Direction.Vertical)
            targetPosition = new Vector2(0, _rectTransform.sizeDelta.y * siblingIndex);

        else
            targetPosition = new Vector2(_rectTransform.sizeDelta.x * (-siblingIndex), 0);

        return targetPosition;
    }
}
