/*
 * Turns the shared IVGameData.RotateDirection by one degree per left or right press and raises
 * TargetRotated. IVGameData.IsRotatable gates the presses; it is set on InitializedScene and
 * cleared on Shot. IR remote Left and Right reach the same buttons as submit events. Listeners are
 * added in Awake and removed in OnDestroy, so they persist while the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IVRotateButton : MonoBehaviour
{
    [SerializeField]
    private RectTransform _rectTransform;
    [SerializeField]
    private RectTransform _leftRect;
    [SerializeField]
    private RectTransform _rightRect;

    private void Awake()
    {
        IVGameEvent.AddListener(IVGameEventEnum.LoadingSceneUnloaded, OnSceneLoaded);
        IVGameEvent.AddListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
        _leftRect.GetComponent<Button>().onClick.AddListener(() => { RotateDirection(false); });
        _rightRect.GetComponent<Button>().onClick.AddListener(() => { RotateDirection(true); });

        IVIRInputManager.AddListener(OnIREvent);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.LoadingSceneUnloaded, OnSceneLoaded);
        IVGameEvent.RemoveListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitializedScene);

        IVIRInputManager.RemoveListener(OnIREvent);
    }

    private void OnSceneLoaded()
    {
        // Each side button takes a third of this rect's width (900 gives 300); heights are kept.
        float width = _rectTransform.rect.width;
        width /= 3;
        _leftRect.sizeDelta = new Vector2(width, _leftRect.sizeDelta.y);
        _rightRect.sizeDelta= new Vector2(width, _rightRect.sizeDelta.y);
    }

    private void OnShot()
    {
        IVGameData.IsRotatable = false;
    }

    private void OnInitializedScene()
    {
        IVGameData.IsRotatable = true;
    }
    
    private void RotateDirection(bool isRight)
    {
        if (IVGameData.IsRotatable == false)
            return;

        IVGameData.IsRotatable = false;

        int direction = isRight ? 1 : -1;

        IVGameData.RotateDirection += direction;

        // Wraps within 0 to 359: -1 becomes 359 and 360 becomes 0. A step is only ever ±1.
        if (IVGameData.RotateDirection < 0)
            IVGameData.RotateDirection = 359;

        if (IVGameData.RotateDirection > 359)
            IVGameData.RotateDirection = 0;

        IVGameData.IsRotatable = true;

        IVGameEvent.RaiseEvent(IVGameEventEnum.TargetRotated);
    }

    private void OnIREvent(IVIRInputManager.IREvent irEvent, IVIRInputManager.IRAction irAction)
    {
        if (IVPopupManager.Instance.PopupCount > 0)
        {
            return;
        }

        // Actions equal to the enum's default value are ignored.
        if(irAction != default(IVIRInputManager.IRAction))
        {
            if(irEvent == IVIRInputManager.IREvent.Left)
            {
                // Submitting to a Button invokes its onClick like a press, so remote input goes
                // through RotateDirection and its gate.
                ExecuteEvents.Execute<ISubmitHandler>(_leftRect.gameObject, null, ExecuteEvents.submitHandler);
            }
            else if(irEvent == IVIRInputManager.IREvent.Right)
            {
                ExecuteEvents.Execute<ISubmitHandler>(_rightRect.gameObject, null, ExecuteEvents.submitHandler);
            }
        }
    }
}
