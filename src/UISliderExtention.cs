/*
 * The studio's slider extension (an add-on to the UI toolkit's slider): tells a screen, by method
 * name on ScriptTocall, when a drag begins (CallbackOnBegan), moves (CallbackOnMove) and is
 * released (CallbackOnRelease), each with the slider's value. "ChangeSliderValueBy" (a pad's
 * left or right) moves the value by a step and reports it as a move and a release.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class UISliderExtention : MonoBehaviour
{
	public MonoBehaviour ScriptTocall;
	public string CallbackOnBegan = string.Empty;
	public string CallbackOnMove = string.Empty;
	public string CallbackOnRelease = string.Empty;

	public UISlider Slider
	{
		get { return GetComponent<UISlider>(); }
	}

	private void Awake()
	{
		Slider.AddInputDelegate(OnInput);
		Slider.AddValueChangedDelegate(OnValueChanged);
	}

	public void ChangeSliderValueBy(float delta)
	{
		Slider.Value = Slider.Value + delta;
		Report(CallbackOnMove);
		Report(CallbackOnRelease);
	}

	private void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			Report(CallbackOnBegan);
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			Report(CallbackOnRelease);
		}
	}

	private void OnValueChanged(UIControl obj)
	{
		Report(CallbackOnMove);
	}

	private void Report(string method)
	{
		if (ScriptTocall != null && !string.IsNullOrEmpty(method))
		{
			ScriptTocall.SendMessage(method, Slider.Value);
		}
	}
}
