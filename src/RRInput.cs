/*
 * The game's input hub, one per run (created by RRCore, kept across scenes). It creates the input
 * controllers this platform has, updates them each frame, makes the one that shows activity the
 * current controller, and passes the controllers' events (navigate, ok, cancel, start, device back,
 * focus) to the handlers the screens bind here. A device that arrives or leaves reports it
 * (SetController, SetAnotherController) and the current controller follows. It also tells its
 * listeners when a controller shows activity and when a touch or mouse press begins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RRInput : MonoBehaviour
{
	/// <summary>
	/// Controller buttons. Action0 to Action13 are the buttons RRControllerBase scans for activity;
	/// Axis0 and Axis1 are the steering directions as keys.
	/// </summary>
	public enum eKey
	{
		Action0 = 0,
		Action1,
		Action2,
		Action3,
		Action4,
		Action5,
		Action6,
		Action7,
		Action8,
		Action9,
		Action10,
		Action11,
		Action12,
		Action13,
		Axis0,
		Axis1,
		Max
	}

	/// <summary>
	/// Controller axes, one per slot of RRControllerBase.arDefaultAxisNames.
	/// </summary>
	public enum eAxis
	{
		Axis0 = 0,
		Axis1,
		Axis2,
		Axis3,
		Axis4,
		Axis5,
		Axis6,
		Axis7,
		Axis8,
		Axis9,
		Max
	}

	public enum eInputNavigation
	{
		Up = 0,
		Down,
		Left,
		Right
	}

	public static RRInput Instance { get; private set; }

	private List<RRControllerBase> m_controllers = new List<RRControllerBase>();
	private RRControllerBase m_currentController = null;

	private RRControllerBase.RRControllerNavEvent m_onNavigate = null;
	private RRControllerBase.RRControllerEvent m_onOk = null;
	private RRControllerBase.RRControllerEvent m_onCancel = null;
	private RRControllerBase.RRControllerEvent m_onSelect = null;
	private RRControllerBase.RRControllerEvent m_onDeviceBack = null;
	private int m_deviceBackFrame = -1;
	private RRControllerBase.RRControllerEvent m_onUpdate = null;
	private RRControllerBase.RRControllerBoolEvent m_onFocus = null;
	private Action<bool> m_onActivity = null;
	private Action m_onTouch = null;

	public RRControllerBase CurrentController
	{
		get { return m_currentController; }
	}

	/// <summary>
	/// Set while a slide-out pad is open: touches then reach no listener.
	/// </summary>
	public bool TouchBlocked { get; set; }

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		CreateControllers();
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The one place where the platform's controllers are created. Android has the Xperia Play's
	/// slide-out pad (the controller checks the model itself) and one joystick class: the Amazon pad
	/// on a Fire TV, a HID pad elsewhere; other platforms have the standard joystick. The pads come
	/// before the keyboard, so a pad that shows activity wins over it.
	/// </summary>
	private void CreateControllers()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AddController(new RRControllerXperia());
			if (RRPlugin.RREtcetera.IsAmazonFireTV())
			{
				AddController(new RRControllerAmazon());
			}
			else
			{
				AddController(new RRControllerHIDJoystick());
			}
		}
		else
		{
			AddController(new RRControllerJoystick());
		}
		AddController(new RRControllerKeyboard());

		// Until a controller shows activity, the first available one is current, so its buttons
		// already reach the screens.
		foreach (RRControllerBase controller in m_controllers)
		{
			if (controller.IsAvailable())
			{
				m_currentController = controller;
				break;
			}
		}
	}

	private void AddController(RRControllerBase controller)
	{
		controller.onNavigation += RaiseNavigate;
		controller.onOk += RaiseOk;
		controller.onCancel += RaiseCancel;
		controller.onSelect += RaiseSelect;
		controller.onDeviceBack += RaiseDeviceBack;
		controller.onFocusChange += RaiseFocus;
		m_controllers.Add(controller);
	}

	void Update()
	{
		UpdateCurrentController();

		foreach (RRControllerBase controller in m_controllers)
		{
			controller.Update();
		}

		if (!TouchBlocked && HasTouchBegun())
		{
			if (m_onTouch != null)
			{
				m_onTouch();
			}
		}

		if (m_onUpdate != null)
		{
			m_onUpdate();
		}
	}

	/// <summary>
	/// A controller that shows activity becomes the current one, and the activity listeners hear
	/// whether it had shown activity before.
	/// </summary>
	private void UpdateCurrentController()
	{
		foreach (RRControllerBase controller in m_controllers)
		{
			if (controller.IsAvailable() && controller.HasActivity())
			{
				m_currentController = controller;

				bool hadActivity = controller.HadActivity();
				controller.SetActivityState(true);
				if (m_onActivity != null)
				{
					m_onActivity(hadActivity);
				}
				break;
			}
		}
	}

	private bool HasTouchBegun()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.GetTouch(i).phase == TouchPhase.Began)
			{
				return true;
			}
		}
		return Input.GetMouseButtonDown(0);
	}

	/// <summary>
	/// Makes the controller of this type current: a pad was plugged in or slid out.
	/// </summary>
	public void SetController(eControllerType type)
	{
		RRControllerBase controller = GetController(type);
		if (controller != null)
		{
			m_currentController = controller;
		}
	}

	/// <summary>
	/// The device of this type has gone: if it was current, the first other available controller
	/// takes its place, or none (touch only).
	/// </summary>
	public void SetAnotherController(eControllerType type)
	{
		if (m_currentController == null || m_currentController.Type() != type)
		{
			return;
		}

		m_currentController = null;
		foreach (RRControllerBase controller in m_controllers)
		{
			if (controller.Type() != type && controller.IsAvailable())
			{
				m_currentController = controller;
				break;
			}
		}
	}

	public RRControllerBase GetController(eControllerType type)
	{
		foreach (RRControllerBase controller in m_controllers)
		{
			if (controller.Type() == type)
			{
				return controller;
			}
		}
		return null;
	}

	void OnApplicationFocus(bool focus)
	{
		RaiseFocus(focus);
	}

	void OnApplicationPause(bool pause)
	{
		RaiseFocus(!pause);
	}

	private void RaiseNavigate(eInputNavigation direction)
	{
		if (m_onNavigate != null)
		{
			m_onNavigate(direction);
		}
	}

	private void RaiseOk()
	{
		if (m_onOk != null)
		{
			m_onOk();
		}
	}

	private void RaiseCancel()
	{
		if (m_onCancel != null)
		{
			m_onCancel();
		}
	}

	private void RaiseSelect()
	{
		if (m_onSelect != null)
		{
			m_onSelect();
		}
	}

	/// <summary>
	/// The device's back key (Escape) reaches every pad controller: the handlers hear it once a
	/// frame.
	/// </summary>
	private void RaiseDeviceBack()
	{
		if (m_onDeviceBack != null && m_deviceBackFrame != Time.frameCount)
		{
			m_deviceBackFrame = Time.frameCount;
			m_onDeviceBack();
		}
	}

	private void RaiseFocus(bool focus)
	{
		if (m_onFocus != null)
		{
			m_onFocus(focus);
		}
	}

	/// <summary>
	/// A controller is current and can be used.
	/// </summary>
	public bool IsInputAvailable()
	{
		return m_currentController != null && m_currentController.IsAvailable();
	}

	/// <summary>
	/// A controller is current and has shown activity: the player is using it.
	/// </summary>
	public static bool AnyActiveController()
	{
		return Instance != null && Instance.IsInputAvailable() && Instance.m_currentController.HadActivity();
	}

	public bool GetKey(eKey key)
	{
		return m_currentController != null && m_currentController.GetKey(key);
	}

	public bool GetKeyUp(eKey key)
	{
		return m_currentController != null && m_currentController.GetKeyUp(key);
	}

	public float GetAxis(eAxis axis)
	{
		return m_currentController != null ? m_currentController.GetAxis(axis) : 0f;
	}

	/// <summary>
	/// A button of the current controller is held.
	/// </summary>
	public bool AnyKey()
	{
		for (eKey key = eKey.Action0; key <= eKey.Action13; key++)
		{
			if (GetKey(key))
			{
				return true;
			}
		}
		return false;
	}

	public void BindNavigateEvent(RRControllerBase.RRControllerNavEvent handler) { m_onNavigate += handler; }
	public void UnbindNavigateEvent(RRControllerBase.RRControllerNavEvent handler) { m_onNavigate -= handler; }

	public void BindOkEvent(RRControllerBase.RRControllerEvent handler) { m_onOk += handler; }
	public void UnbindOkEvent(RRControllerBase.RRControllerEvent handler) { m_onOk -= handler; }

	public void BindCancelEvent(RRControllerBase.RRControllerEvent handler) { m_onCancel += handler; }
	public void UnbindCancelEvent(RRControllerBase.RRControllerEvent handler) { m_onCancel -= handler; }

	public void BindDeviceBackEvent(RRControllerBase.RRControllerEvent handler) { m_onDeviceBack += handler; }
	public void UnbindDeviceBackEvent(RRControllerBase.RRControllerEvent handler) { m_onDeviceBack -= handler; }

	public void BindSelectEvent(RRControllerBase.RRControllerEvent handler) { m_onSelect += handler; }
	public void UnbindSelectEvent(RRControllerBase.RRControllerEvent handler) { m_onSelect -= handler; }

	/// <summary>
	/// Called once a frame, after the controllers' update.
	/// </summary>
	public void BindUpdateEvent(RRControllerBase.RRControllerEvent handler) { m_onUpdate += handler; }
	public void UnbindUpdateEvent(RRControllerBase.RRControllerEvent handler) { m_onUpdate -= handler; }

	public void BindFocusEvent(RRControllerBase.RRControllerBoolEvent handler) { m_onFocus += handler; }

	/// <summary>
	/// The controllers' own events: a device awakes (active) or goes dormant (inactive).
	/// </summary>
	public void UnbindActiveEvent(RRControllerBase.RRControllerEvent handler) { m_controllers.ForEach(c => c.onActive -= handler); }
	public void UnbindInactiveEvent(RRControllerBase.RRControllerEvent handler) { m_controllers.ForEach(c => c.onInactive -= handler); }

	public void BindListenToActivity(Action<bool> handler) { m_onActivity += handler; }
	public void UnbindListenToActivity(Action<bool> handler) { m_onActivity -= handler; }

	public void BindListenToTouch(Action handler) { m_onTouch += handler; }
	public void UnbindListenToTouch(Action handler) { m_onTouch -= handler; }
}
