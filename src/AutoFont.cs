/*
 * The studio's automatic font (an add-on to text labels): gives the label the font set for the
 * current language, when RefreshFont is called.
 */
using UnityEngine;

public class AutoFont : MonoBehaviour
{
	public LanguageCode[] m_arLanguages;
	public Font[] m_fonts;

	public void RefreshFont()
	{
		for (int i = 0; i < m_arLanguages.Length; i++)
		{
			if (m_arLanguages[i] == GAME_SETTINGS.Language)
			{
				GetComponent<TextMesh>().font = m_fonts[i];
			}
		}
	}
}
