/*
 * Detects screen size changes in Update and notifies listeners afterwards. The handling is
 * deferred until just before canvases render. It then stores the new resolution and, in 3D scenes,
 * caps it when it exceeds the 3D maximum. Finally it queues the listener call on the main-thread
 * dispatcher.
 */
using UnityEngine;
using UnityEngine.Events;

public class IVScreenManager : SingletonMonoBehaviour<IVScreenManager>
{
    protected float _width;
    protected float _height;

    private readonly UnityEvent _onScreenChanged = new UnityEvent();

    public static void AddListener(UnityAction listener) 
    { 
        if(Quitting) { return; }
        if(Instance == null){return;}
        Instance._onScreenChanged.AddListener(listener);
    }
    public static void RemoveListener(UnityAction listener) 
    { 
        if(Quitting) { return; }
        if(Instance == null){return;}        
        Instance._onScreenChanged.RemoveListener(listener); 
    }


    private static void OnScreenChanged()
    {
        if(Quitting) { return; }
        if(Instance == null){return;}
        IVGraphicQualitySetter.ORIGINAL_RESOLUTION = new Vector2Int(Screen.width, Screen.height);
        if (IVSceneController.Is3DScene)
        {
            if (Screen.width > IVGraphicQualitySetter.MAX_3D_WIDTH || Screen.height > IVGraphicQualitySetter.MAX_3D_HEIGHT)
            {
                IVGraphicQualitySetter.SetGame3DDeviceResolution();
            }
        }
        // Listeners run later from the dispatcher queue, not inside this call.
        UnityMainThreadDispatcher.Instance().Enqueue(() => {
            Instance._onScreenChanged.Invoke();
        });
    }

    protected override void OnAwake()
    {
        _width = Screen.width;
        _height = Screen.height;
    }

    protected virtual void Update()
    {
        if (_width != Screen.width || _height != Screen.height)
        {
            _width = Screen.width;
            _height = Screen.height;
            // The handler runs once before the next canvas render, then StartScreenChange
            // unsubscribes it.
            Canvas.willRenderCanvases += StartScreenChange;
        }
    }

    private void StartScreenChange()
    {
        Canvas.willRenderCanvases -= StartScreenChange;
        OnScreenChanged();
    }
}
