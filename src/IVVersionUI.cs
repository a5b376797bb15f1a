using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class IVVersionUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _mmi;
    [SerializeField]
    private TMP_Text _lm;
    [SerializeField]
    private TMP_Text _os;
    [SerializeField]
    private TMP_Text _App;

    public int _debugPhase;
    
    private int _clickCount = 0;
    private float _time = 0;
    private Color _originColor;

    private void Awake()
    {
        IVGameEvent.AddListener(IVGameEventEnum.DeviceConnected, OnDeviceConnected);
        IVGameEvent.AddListener(IVGameEventEnum.DeviceDisconnected, OnDeviceDisconnected);
        _originColor = _App.color;

        _App.text = "App Version " + Application.version;

        _mmi.gameObject.SetActive(false);
        _lm.gameObject.SetActive(false);
        _os.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.DeviceConnected, OnDeviceConnected);
        IVGameEvent.RemoveListener(IVGameEventEnum.DeviceDisconnected, OnDeviceDisconnected);
    }

    private void OnEnable()
    {
        if(SQGConnector.Instance.IsBLEConnected == true)
        {
            OnDeviceConnected();
        }
    }

    private void OnDisable()
    {
        OnDeviceDisconnected();
    }


    private void OnDeviceDisconnected()
    {
        _mmi.gameObject.SetActive(false);
        _lm.gameObject.SetActive(false);
        _os.gameObject.SetActive(false);
    }

    private void OnDeviceConnected()
    {
        _mmi.text = "MMI Version " + SQGConnector.CONNECTED_DEVICE_MMI_VERSION;
        _lm.text = "LM Version " + SQGConnector.CONNECTED_DEVICE_LM_VERSION;
        _os.text = "OS Version " + SQGConnector.CONNECTED_DEVICE_OS_VERSION;

        _mmi.gameObject.SetActive(true);
        _lm.gameObject.SetActive(true);
        _os.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (_debugPhase >= 1)
        {
            if (Input.GetMouseButtonDown(0) && Input.mousePosition.x <= 200 && Input.mousePosition.y <= 200)
            {
                _clickCount++;
                if (_clickCount >= 7)
                {
                    SetDebugPhase(_debugPhase + 1);
                }
            }

            _time += Time.deltaTime;

            if (_time > 5)
            {
                SetDebugPhase(0);
            }
        }
    }

    public void ActivateDebugger()
    {
        if (IVDebugManager.TEST_MODE)
        {
            return;
        }

        if (_debugPhase == 0 || _debugPhase == 2)
        {
            _clickCount++;
            if (_clickCount >= 3)
            {
                SetDebugPhase(_debugPhase + 1);
            }
        }
    }

    private void SetDebugPhase(int debugPhase)
    {
        _debugPhase = debugPhase;
        _clickCount = 0;
        _time = 0;

        if(_debugPhase == 0)
        {
            _App.color = _originColor;
        }
        else if(_debugPhase == 1)
        {
            _App.color = Color.yellow;
        }
        else if(_debugPhase == 2)
        {
            _App.color = Color.magenta;
        }
        else if(_debugPhase == 3)
        {
            _App.color = Color.red;

            IVDebugManager.Instance.SetTestMode();
        }
        else if(_debugPhase == 4)
        {
            PlayerPrefs.SetInt("IVIsTestMode", 1);

#if !UNITY_EDITOR
            Application.Quit();
#endif
        }
    }
}
