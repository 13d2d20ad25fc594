// Stands in for the UI toolkit's control plumbing: the pointer event (POINTER_INFO), the input and
// value-changed delegates, and UIControl, this stand-in's own base of the controls (buttons,
// toggles, sliders, knobs). A control keeps its enabled flag and control state, and a touch on it
// runs its input delegates, its value-changed delegates and then methodToInvoke on
// scriptWithMethodToInvoke. Touches come only through UIManager.Tap / UIManager.SetSliderValue.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		TAP
	}

	public INPUT_EVENT evt;
	public UIControl targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(UIControl obj);

public abstract class UIControl : SpriteRoot
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public Vector3 touchScaleFactor = Vector3.one;

	private bool m_controlIsEnabled = true;
	private UIButton.CONTROL_STATE m_controlState = UIButton.CONTROL_STATE.NORMAL;
	private readonly List<EZInputDelegate> m_inputDelegates = new List<EZInputDelegate>();
	private readonly List<EZValueChangedDelegate> m_valueChangedDelegates = new List<EZValueChangedDelegate>();

	// Disabling a control shows it DISABLED; enabling it again shows it NORMAL.
	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			if (!value)
			{
				m_controlState = UIButton.CONTROL_STATE.DISABLED;
			}
			else if (m_controlState == UIButton.CONTROL_STATE.DISABLED)
			{
				m_controlState = UIButton.CONTROL_STATE.NORMAL;
			}
		}
	}

	public UIButton.CONTROL_STATE controlState
	{
		get { return m_controlState; }
	}

	public void SetControlState(UIButton.CONTROL_STATE s)
	{
		m_controlState = s;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_inputDelegates.Add(del);
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_valueChangedDelegates.Add(del);
	}

	// False for controls that are not tapped but dragged (sliders and their knobs).
	internal virtual bool TakesTaps
	{
		get { return true; }
	}

	// Why a touch on this control is refused now, or null when it is taken.
	internal string RefusalReason()
	{
		if (!gameObject.activeInHierarchy || !enabled)
		{
			return "inactive (its GameObject or the control is off)";
		}
		if (IsHidden())
		{
			return "hidden";
		}
		if (!m_controlIsEnabled || m_controlState == UIButton.CONTROL_STATE.DISABLED)
		{
			return "disabled";
		}
		string behind = UIFrontLayer.Covering(transform);
		if (behind != null)
		{
			return "behind " + behind;
		}
		UIManager ui = UIManager.instance;
		if (ui.blockInput)
		{
			return "input blocked (UIManager.blockInput)";
		}
		if (ui.IsInputLocked)
		{
			return "input locked (UIManager.LockInput)";
		}
		return null;
	}

	// A tap as a touch does it; the host and tests reach it through UIManager.Tap.
	internal virtual void Tap()
	{
		TouchScreenKeyboard.LoseFocus();
		RaiseInput(POINTER_INFO.INPUT_EVENT.TAP);
		RaiseValueChanged();
		InvokeMethod();
	}

	protected void RaiseInput(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = this;
		foreach (EZInputDelegate del in m_inputDelegates.ToArray())
		{
			del(ref ptr);
		}
	}

	protected void RaiseValueChanged()
	{
		foreach (EZValueChangedDelegate del in m_valueChangedDelegates.ToArray())
		{
			del(this);
		}
	}

	// Calls the parameterless method named methodToInvoke on scriptWithMethodToInvoke (private
	// ones too, the most derived declaration first); a missing method is logged.
	protected void InvokeMethod()
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
		{
			return;
		}
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(methodToInvoke, flags, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				try
				{
					method.Invoke(scriptWithMethodToInvoke, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return;
			}
		}
		Debug.Log("UI: " + name + ": " + scriptWithMethodToInvoke.GetType().Name + " has no method " + methodToInvoke + "()");
	}
}
