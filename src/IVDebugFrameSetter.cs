/*
 * Shows the target frame rate in a slide input and applies edits rounded to whole numbers.
 */
using UnityEngine;

public class IVDebugFrameSetter : MonoBehaviour
{
	[SerializeField]
	private SlideInputField _frameSetting;

	private void Start()
	{
		_frameSetting.SetValue(Application.targetFrameRate);
		_frameSetting.AddListener(value => { Application.targetFrameRate = Mathf.RoundToInt(value); });
	}
}
