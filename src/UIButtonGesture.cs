/*
 * The studio's gesture button (an add-on to the UI toolkit's buttons): a button that steps
 * through its items and shows the current one on its label. A tap, or "NextItem" (what the
 * screens send for a pad's OK), moves to the next item, wrapping, and calls methodTocall with the
 * new index on scriptTocall; SetCurrentIndex and SetToggleState only show an item. The pad
 * navigation looks for this type (a gesture button gets "NextItem" and "SetHover" instead of the
 * screen's callback).
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class UIButtonGesture : UIButton
{
	public MonoBehaviour scriptTocall;
	public string methodTocall = string.Empty;

	private readonly List<string> m_items = new List<string>();
	private int m_index;

	private void Awake()
	{
		AddInputDelegate(OnInput);
	}

	/// <summary>
	/// Adds an item; an item already there is kept once, so a screen that builds its buttons again
	/// keeps one item per value.
	/// </summary>
	public void AddState(string item)
	{
		if (!m_items.Contains(item))
		{
			m_items.Add(item);
		}
	}

	public void SetCurrentIndex(int index)
	{
		m_index = index;
		GetComponent<SpriteText>().Text = m_items[m_index];
	}

	public void SetToggleState(int index)
	{
		SetCurrentIndex(index);
	}

	public void NextItem()
	{
		SetCurrentIndex((m_index + 1) % m_items.Count);
		scriptTocall.SendMessage(methodTocall, m_index);
	}

	public void SetHover()
	{
		SetControlState(CONTROL_STATE.OVER);
	}

	public void SetNormal()
	{
		SetControlState(CONTROL_STATE.NORMAL);
	}

	private void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			NextItem();
		}
	}
}
