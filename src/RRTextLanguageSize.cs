/*
 * Sets the TextMesh font size from the entry paired with the current language, using two arrays of
 * equal length. If a language appears twice, the later size wins.
 */
using UnityEngine;

public class RRTextLanguageSize : MonoBehaviour {

	public LanguageCode[] m_arLanguages;
	public int[] m_sizes;
	
	public void Awake()
	{
		if(m_arLanguages == null || m_sizes==null || m_arLanguages.Length != m_sizes.Length)
		{
			Debug.LogError("Null or not equal lengths!");
			return;
		}
		
		for(int i=0; i < m_arLanguages.Length; i++)
		{
			if(m_arLanguages[i] == GAME_SETTINGS.Language)
			{
				GetComponent<TextMesh>().fontSize = m_sizes[i];
			}
		}
	}
}
