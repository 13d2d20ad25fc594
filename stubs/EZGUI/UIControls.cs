// Stands in for the UI toolkit's controls: UIButton (and its CONTROL_STATE), UIStateToggleBtn,
// UISlider and the slider's UIScrollKnob. They keep their state; the touch behaviour is in UIControl.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIControl
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	// Shows the button in the state of that index (the CONTROL_STATE order).
	public void SetState(int s)
	{
		SetControlState((CONTROL_STATE) s);
	}
}

// A button that steps through named states. The states of the missing prefabs are unknown, so a
// toggle learns them as the game names them (by name or by index); a tap moves to the next one,
// wrapping, before the delegates and the method run.
public class UIStateToggleBtn : UIControl
{
	private readonly List<string> m_states = new List<string>();
	private int m_state;

	public string StateName
	{
		get { return m_states.Count > 0 ? m_states[m_state] : ""; }
	}

	public void SetToggleState(int s)
	{
		while (m_states.Count <= s)
		{
			m_states.Add(m_states.Count.ToString());
		}
		m_state = s;
	}

	public void SetToggleState(string stateName)
	{
		int index = m_states.IndexOf(stateName);
		if (index < 0)
		{
			m_states.Add(stateName);
			index = m_states.Count - 1;
		}
		m_state = index;
	}

	internal override void Tap()
	{
		if (m_states.Count > 1)
		{
			m_state = (m_state + 1) % m_states.Count;
		}
		base.Tap();
	}
}

// A slider from 0 to 1. Setting Value from code raises nothing; a touch (UIManager.SetSliderValue)
// raises PRESS, the new value, the value-changed delegates, RELEASE and then the method.
public class UISlider : UIControl
{
	private float m_defaultValue;
	private float m_value;
	private bool m_valueSet;

	// The value the slider starts at, until a value is set.
	public float defaultValue
	{
		get { return m_defaultValue; }
		set
		{
			m_defaultValue = value;
			if (!m_valueSet)
			{
				m_value = Mathf.Clamp01(value);
			}
		}
	}

	public float Value
	{
		get { return m_value; }
		set
		{
			m_value = Mathf.Clamp01(value);
			m_valueSet = true;
		}
	}

	internal override bool TakesTaps
	{
		get { return false; }
	}

	internal void Slide(float value)
	{
		RaiseInput(POINTER_INFO.INPUT_EVENT.PRESS);
		Value = value;
		RaiseValueChanged();
		RaiseInput(POINTER_INFO.INPUT_EVENT.RELEASE);
		InvokeMethod();
	}
}

public class UIScrollKnob : UIControl
{
	internal override bool TakesTaps
	{
		get { return false; }
	}
}
