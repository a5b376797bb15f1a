/*
 * Moves _targetRect smoothly to a stored anchored position. Items report their position through
 * OnItemSelected, which only stores it, or through OnItemSelectedScroll, which also starts the
 * move. Otherwise a directional IVIRInputManager event on the configured axis starts the move. One
 * ScrollMove runs at a time, tracked in _coroutine.
 */
using System.Collections;
using UnityEngine;

public class IVScrollRectHelper : MonoBehaviour
{
    [SerializeField] private RectTransform _targetRect;
    [SerializeField, Range(0f, 0.5f)] float _speed = 0.2f;
    [SerializeField] IVScrollViewItem.Direction _direction = IVScrollViewItem.Direction.Vertical;

    private Coroutine _coroutine;
    private Vector2 _targetPosition;
    private Vector2 _velocity;

    private void OnEnable()
    {
        IVIRInputManager.AddListener(OnIREvent);
    }

    private void OnDisable()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        IVIRInputManager.RemoveListener(OnIREvent);
    }

    private void OnIREvent(IVIRInputManager.IREvent irEvent, IVIRInputManager.IRAction irAction)
    {
        switch (irEvent)
        {
            case IVIRInputManager.IREvent.Up:
            case IVIRInputManager.IREvent.Down:

                // Up and Down start a move only for a vertical helper and only when no move is
                // running; Left and Right do the same for a horizontal one.
                if (_coroutine == null && _direction == IVScrollViewItem.Direction.Vertical)
                    _coroutine = StartCoroutine(ScrollMove());

                break;

            case IVIRInputManager.IREvent.Left:
            case IVIRInputManager.IREvent.Right:

                if (_coroutine == null && _direction == IVScrollViewItem.Direction.Horizontal)
                    _coroutine = StartCoroutine(ScrollMove());

                break;
        }
    }

    public void OnItemSelected(Vector2 targetPosition)
    {
        // A running move is stopped so the new target replaces the old one partway.
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        _targetPosition = targetPosition;
    }

    public void OnItemSelectedScroll(Vector2 targetPosition)
    {
        OnItemSelected(targetPosition);

        _coroutine = StartCoroutine(ScrollMove());
    }

    private IEnumerator ScrollMove()
    {
        // The move stops within 0.05 units of the target, and any mouse wheel input also ends it
        // early.
        while (Vector2.Distance(_targetRect.anchoredPosition, _targetPosition) > 0.05f)
        {
            _targetRect.anchoredPosition = Vector2.SmoothDamp(_targetRect.anchoredPosition, _targetPosition, ref _velocity, _speed);

            if (!Mathf.Approximately(Input.GetAxis("Mouse ScrollWheel"), 0f)) break;

            yield return null;
        }

        // The target is reset to where the rect ended, so a later directional event does not pull
        // back toward an old or abandoned target.
        _targetPosition = _targetRect.anchoredPosition;
        _coroutine = null;
    }
}
