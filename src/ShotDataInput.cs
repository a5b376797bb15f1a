/*
 * Binds one slider and one text field to a single shot-data value in IVGameData and keeps the two
 * controls and that value in step. An edit from either control writes the value, and the
 * value-change callback then updates the other control and a validity marker. Init must run before
 * use; it subscribes to global events that Dispose removes. The controls are locked on each shot
 * and unlocked when a scene initializes.
 */
using System;
using TMPro;
using UnityEngine.UI;

[Serializable]
public class ShotDataInput
{
    public Slider     slider;
    public TMP_InputField input;
    public Image      isUnvalid;
    /// <summary>
    /// Last value reported by the shot data, stored whether valid or not.
    /// </summary>
    public float value;
 
    private bool _changedFromSlider;
    private bool _changedFromInputField;
 
    private ShotDataEnum shotDataEnum;

    public void Init(ShotDataEnum shotDataEnum)
    {
        this.shotDataEnum = shotDataEnum;
        IVGameData.ShotData.AddListener(shotDataEnum, OnValueChanged);
        IVGameEvent.AddListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
        
        slider.onValueChanged.AddListener(OnSliderValueChanged);
        input.onEndEdit.AddListener(OnEndEdit);
    }

    private void OnEndEdit(string value)
    {
        try
        {
            // Unparseable text throws before the flag is set and is ignored, and the field keeps
            // the typed text.
            float data = float.Parse(value);
            _changedFromInputField = true;
            switch (shotDataEnum)
            {
                case ShotDataEnum.Speed: IVGameData.ShotData.Speed = data; break;
                case ShotDataEnum.Angle: IVGameData.ShotData.Angle = data; break;
                case ShotDataEnum.Direction: IVGameData.ShotData.Direction = data; break;
                case ShotDataEnum.SpinRate: IVGameData.ShotData.SpinRate = data; break;
                case ShotDataEnum.SpinAxis: IVGameData.ShotData.SpinAxis = data; break;
                case ShotDataEnum.BackSpin: break;
                case ShotDataEnum.SideSpin: break;
            }
        }
        catch
        {
            // Exception
        }
    }

    private void OnSliderValueChanged(float value)
    {
        _changedFromSlider = true;
        switch (shotDataEnum)
        {
            case ShotDataEnum.Speed: IVGameData.ShotData.Speed = value; break;
            case ShotDataEnum.Angle: IVGameData.ShotData.Angle = value; break;
            case ShotDataEnum.Direction: IVGameData.ShotData.Direction = value; break;
            case ShotDataEnum.SpinRate: IVGameData.ShotData.SpinRate = value; break;
            case ShotDataEnum.SpinAxis: IVGameData.ShotData.SpinAxis = value; break;
            case ShotDataEnum.BackSpin: break;
            case ShotDataEnum.SideSpin: break;
        }
    }

    public void Dispose()
    {
        IVGameData.ShotData.RemoveListener(shotDataEnum, OnValueChanged);
        IVGameEvent.RemoveListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
    }

    private void OnInitializedScene()
    {
        slider.interactable = true;
        input.interactable = true;
    }

    private void OnShot()
    {
        slider.interactable = false;
        input.interactable = false;
    }

    private void OnValueChanged(float value, bool isValid)
    {
        this.value = value;
        isUnvalid.enabled = !isValid;

        // The slider moves only for values inside its range, so an out-of-range value leaves the
        // slider in place while the text still shows the value.
        if (!_changedFromSlider && value >= slider.minValue && value <= slider.maxValue)
        {
            slider.value = value;
        }
        
        if(!_changedFromInputField)
        {
            // N1 gives one decimal with group separators where the culture uses them, e.g. 2000
            // becomes 2,000.0 in English.
            input.text = value.ToString("N1");
        }

        // A control raises its flag just before its set; both are cleared after each callback, so
        // only that set skips the control it came from.
        _changedFromSlider = false;
        _changedFromInputField = false;
    }
}
