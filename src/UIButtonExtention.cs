/*
 * A button's own label: the SpriteText on the button's object or below it. SetTextByForce writes
 * the label whatever state the button is in (menus rename buttons with it, and the popups
 * broadcast it to name their buttons).
 */
using UnityEngine;

public class UIButtonExtention : MonoBehaviour
{
	public void SetTextByForce(string text)
	{
		GetComponentInChildren<SpriteText>(true).Text = text;
	}
}
