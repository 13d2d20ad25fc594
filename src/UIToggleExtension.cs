/*
 * The studio's toggle extension (an add-on to the UI toolkit's toggle buttons): shows the toggle
 * highlighted (SetHover) or plain (SetNormal), whatever state it is in.
 */
using UnityEngine;

[RequireComponent(typeof(UIStateToggleBtn))]
public class UIToggleExtension : MonoBehaviour
{
	public void SetHover()
	{
		GetComponent<UIStateToggleBtn>().SetControlState(UIButton.CONTROL_STATE.OVER);
	}

	public void SetNormal()
	{
		GetComponent<UIStateToggleBtn>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}
}
