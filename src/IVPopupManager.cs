/*
 * Keeps a stack of open popups, creates popups from prefabs under a scene-dependent parent, and
 * closes the topmost one when the remote's Back button is pressed. CreatePopup instantiates the
 * prefab, pushes the popup at once and shows it a frame later. PopPopup removes a popup only when
 * it is on top. The Back handler is hooked up only after the main scene has been reached, and it
 * leaves the waiting popup open. PopupCount trims destroyed entries from the top before reporting
 * the size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVPopupManager : SingletonMonoBehaviour<IVPopupManager>
{
    /// <summary>
    /// Entries are IClose so Back can close any popup type. An entry leaves only through PopPopup
    /// while on top, or through PopupCount once destroyed.
    /// </summary>
    private Stack<IClose> _popupStack = new Stack<IClose>();
    private IVBasePopup<bool> _waitingPopup;
    public int PopupCount
    {
        get
        {
            while (_popupStack.Count > 0)
            {
                UnityEngine.Object top = _popupStack.Peek() as UnityEngine.Object;
                // The first test stops at entries that are not Unity objects and the second stops
                // at live ones, so the loop only pops Unity objects that have been destroyed.
                if ((object)top == null || top != null)
                    break;

                _popupStack.Pop();
            }
            return _popupStack.Count;
        }
    }

    protected void Start()
    {
        IVSceneController.AddListener(OnMainScene);
    }

    private void OnMainScene(IVSceneEnum scene)
    {
        if (scene == IVSceneEnum.MAIN_SCENE)
        {
            // Unsubscribes after the first main scene so the IR listener is added only once.
            IVSceneController.RemoveListener(OnMainScene);
            IVIRInputManager.AddListener(OnIREvent);
        }
    }

    protected override void OnApplicationQuit()
    {
        IVIRInputManager.RemoveListener(OnIREvent);
    }

    public static GameObject CreatePopup<T>(GameObject popupPrefab, Action<T> callback = null, IVPopupType popupType = IVPopupType.Auto)
    {
        GameObject popupObject = Instantiate(popupPrefab, IVPopupManager.Instance.FindParentObject(popupType));
        var popup = popupObject?.GetComponent<IVBasePopup<T>>();
        popup.SetCallback(callback);

        if (popup != null)
        {
            // Show runs a frame later through ShowCoroutine while the push happens now, so the
            // popup is on the stack before it is shown.
            IVPopupManager.Instance.StartCoroutine(IVPopupManager.Instance.ShowCoroutine<T>(popup));
            IVPopupManager.Instance.PushPopup(popup);
        }
        return popupObject;
    }

    public static GameObject CreatePopup<T>(string prefabPath, Action<T> callback = null, IVPopupType popupType = IVPopupType.Auto)
    {
        return CreatePopup<T>(Resources.Load<GameObject>(prefabPath), callback, popupType);
    }

    public void PushPopup(IClose popup)
    {
        _popupStack.Push(popup);
    }

    public void PopPopup(IClose popup)
    {
        // A popup that is not on top stays on the stack; PopupCount later drops it only once it is
        // both on top and destroyed.
        if (_popupStack.Count > 0 && _popupStack.Peek() == popup)
        {
            _popupStack.Pop();
        }
    }

    public void ShowWaitingPopup()
    {
        // Unity's == null treats a destroyed popup as null, so a new waiting popup is made only
        // when none exists or the old one was destroyed.
        if (_waitingPopup == null)
        {
            _waitingPopup = CreatePopup<bool>("Popup/IVWaitingPopup").GetComponent<IVBasePopup<bool>>();
            _waitingPopup.gameObject.SetActive(true);
        }
    }

    public void CloseWaitingPopup()
    {
        if (_waitingPopup == null)
            return;

        _waitingPopup.Close();
    }

    // 임시로 구현함, Scene 따라 상위 Canvas의 이름이 달라 예외용으로 추가
    private Transform FindParentObject(IVPopupType popupType)
    {
        Transform parentTransform;

        // Auto tries an active modal window, then an active main canvas, then both again with
        // inactive objects included. A null result leaves the popup with no parent.
        if (popupType == IVPopupType.Auto)
        {
            parentTransform = FindObjectOfType<IVModalWindow>()?.transform;
            if (parentTransform == null)
            {
                parentTransform = FindObjectOfType<IVMainCanvas>()?.transform;
            }
            if (parentTransform == null)
            {
                parentTransform = FindAnyObjectByType<IVModalWindow>(FindObjectsInactive.Include)?.transform;
            }
            if (parentTransform == null)
            {
                parentTransform = FindAnyObjectByType<IVMainCanvas>(FindObjectsInactive.Include)?.transform;
            }
            return parentTransform;
        }
        else if (popupType == IVPopupType.CameraPopup)
        {
            parentTransform = FindObjectOfType<IVModalWindow>()?.transform;
            if (parentTransform == null)
            {
                parentTransform = FindAnyObjectByType<IVModalWindow>(FindObjectsInactive.Include)?.transform;
            }
            return parentTransform;
        }
        else
        {
            parentTransform = FindObjectOfType<IVMainCanvas>()?.transform;
            if(parentTransform == null)
            {
                parentTransform = FindAnyObjectByType<IVMainCanvas>(FindObjectsInactive.Include)?.transform;
            }
            return parentTransform;
        }      
    }

    private IEnumerator ShowCoroutine<T>(IVBasePopup<T> popup)
    {
        yield return null;

        popup.Show();
    }

    private void OnIREvent(IVIRInputManager.IREvent irEvent, IVIRInputManager.IRAction irAction)
    {
        if (irEvent != IVIRInputManager.IREvent.Back)
            return;

        if (irAction != IVIRInputManager.IRAction.Pressed)
            return;

        // The waiting popup cannot be dismissed with Back.
        if (_popupStack.Count <= 0 || _popupStack.Peek() == _waitingPopup as IClose)
            return;

        // The close is delayed one frame, and the stack is checked again because it may have
        // emptied in the meantime.
        IVHelper.Instance.WaitFrameAct(1, () =>
        {
            if(_popupStack.Count > 0)
                _popupStack.Peek().Close();
        });
    }
}
