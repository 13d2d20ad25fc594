/*
 * Shifts this object's position by each offset paired with the current game language, using two
 * arrays that must have equal length. Every matching entry is applied, so a language listed twice
 * adds both of its offsets.
 */
using UnityEngine;

public class RRTextLanguageOffset : MonoBehaviour {

	public LanguageCode[] m_arLanguages;
	public Vector3[] m_offsets;
	
	public void Awake()
	{
		if(m_arLanguages == null || m_offsets==null || m_arLanguages.Length != m_offsets.Length)
		{
			Debug.LogError("Null or not equal lengths!");
			return;
		}
		
		for(int i=0; i < m_arLanguages.Length; i++)
		{
			if(m_arLanguages[i] == GAME_SETTINGS.Language)
			{
				transform.position += m_offsets[i];
			}
		}
	}
}
