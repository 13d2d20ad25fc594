/*
 * Gives a text the font of the language the texts are in: the font listed for that language, when
 * there is one (the non-Latin languages need their own fonts). Applied at start, and again by
 * Refresh (the text controller copies it onto a text's glow and refreshes the copy).
 */
using UnityEngine;

public class LanguageFontHandler : MonoBehaviour
{
	public LanguageCode[] m_arLanguages;
	public Font[] m_fonts;

	void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		if (m_arLanguages == null || m_fonts == null || m_arLanguages.Length != m_fonts.Length)
		{
			Debug.LogError("Null or not equal lengths!");
			return;
		}

		for (int i = 0; i < m_arLanguages.Length; i++)
		{
			if (m_arLanguages[i] == Language.CurrentLanguage())
			{
				GetComponent<TextMesh>().font = m_fonts[i];
			}
		}
	}
}
