/*
 * Shows the text of a language key on the SpriteText beside it; Refresh reads it again, after the
 * language may have changed.
 */
using UnityEngine;

public class EZGUILocalizeText : MonoBehaviour
{
	public string key = string.Empty;

	void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		SpriteText text = GetComponent<SpriteText>();
		if (text != null && !string.IsNullOrEmpty(key))
		{
			text.Text = Language.Get(key);
		}
	}
}
