using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A slider with a text field showing its value: either one edits the value, and listeners hear
/// each change. Text that is not a number is ignored.
/// </summary>
public class SlideInputField : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private TMP_InputField _inputField;

    private readonly UnityEvent<float> _onValueChanged = new UnityEvent<float>();
    #endregion

    #region Unity Methods
    private void Awake()
    {
        _slider.onValueChanged.AddListener(OnSliderChanged);
        _inputField.onEndEdit.AddListener(OnEndEdit);
    }

    private void OnDestroy()
    {
        _slider.onValueChanged.RemoveListener(OnSliderChanged);
        _inputField.onEndEdit.RemoveListener(OnEndEdit);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Shows the value (clamped by the slider) without telling the listeners.
    /// </summary>
    public void SetValue(float value)
    {
        _slider.SetValueWithoutNotify(value);
        _inputField.text = _slider.value.ToString();
    }

    public void AddListener(UnityAction<float> action)
    {
        _onValueChanged.AddListener(action);
    }
    #endregion

    #region Private Methods
    private void OnSliderChanged(float value)
    {
        _inputField.text = value.ToString();
        _onValueChanged.Invoke(value);
    }

    private void OnEndEdit(string text)
    {
        if (float.TryParse(text, out float value))
        {
            // The slider clamps the value and calls OnSliderChanged, which shows and reports it.
            _slider.value = value;
        }
        else
        {
            _inputField.text = _slider.value.ToString();
        }
    }
    #endregion
}
