/*
 * Shows at most one error popup at a time and sends the player's answer to a retry action or to a
 * quit action that is chosen when the callback is built.
 */
using UnityEngine;

public class IVErrorManager : SingletonMonoBehaviour<IVErrorManager>
{
    GameObject _popupGO;
    public void RaiseError(IVException e, IVRetryCallback callback)
    {
        // While _popupGO still refers to a popup, later errors are ignored and their callbacks
        // never run.
        if (_popupGO == null)
        {
            _popupGO = IVPopupManager.CreatePopup<bool>("Popup/IVErrorPopup", isRetry => {
                if (isRetry) callback.onRetry?.Invoke();
                else callback.onQuit?.Invoke();
            }, IVPopupType.Auto);
            _popupGO.GetComponent<IVErrorPopup>().Set(e);
        }
    }
}

public class IVRetryCallback
{
    public enum QuitType { Quit, GoToMain }
    public System.Action onRetry;
    public System.Action onQuit;
    public QuitType quitType;

    public IVRetryCallback(System.Action onRetry, QuitType quitType)
    {
        this.onRetry = onRetry;
        this.quitType = quitType;
        // For any other quitType onQuit stays null, so a quit answer does nothing.
        if (quitType == QuitType.Quit) onQuit = Application.Quit;
        else if (quitType == QuitType.GoToMain) onQuit = () => {
            IVSceneController.ChangeSceneTo(IVSceneEnum.MAIN_SCENE);
        };
    }
}
