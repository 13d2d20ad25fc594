/*
 * The studio's gesture button (an add-on to the UI toolkit's buttons): a button that steps
 * through its items (AddState), one a tap or "NextItem", and calls methodTocall on scriptTocall
 * with the new item's index. Its pad navigation looks for the type: a gesture button gets
 * "NextItem" and "SetHover" instead of the screen's callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIButtonGesture : UIButton
{
	public MonoBehaviour scriptTocall;
	public string methodTocall = "";

	private readonly List<string> m_states = new List<string>();
	private int m_currentIndex = 0;

	void Awake()
	{
		AddInputDelegate(OnInput);
	}

	public void AddState(string state)
	{
		m_states.Add(state);
	}

	public void SetCurrentIndex(int index)
	{
		m_currentIndex = index;
	}

	private void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			NextItem();
		}
	}

	void NextItem()
	{
		if (m_states.Count == 0)
		{
			return;
		}
		m_currentIndex = (m_currentIndex + 1) % m_states.Count;
		if (scriptTocall != null)
		{
			scriptTocall.SendMessage(methodTocall, m_currentIndex);
		}
	}

	void SetHover()
	{
		SetControlState(CONTROL_STATE.OVER);
	}
}
