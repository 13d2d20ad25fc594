/*
 * Creates a reverb zone from a prefab as a disabled child, then turns it on or off when this
 * trigger meets colliders on layer 19 named rev_on or rev_off.
 */
using UnityEngine;

public class ReverbController : MonoBehaviour {
	
	private AudioReverbZone m_reverbZone;
	
	protected void Awake() {
		GameObject obj = Instantiate(Resources.Load("_SHARED/Prefabs/ReverbEffect")) as GameObject;
		m_reverbZone = obj.GetComponent<AudioReverbZone>();
		m_reverbZone.enabled = false;

		obj.transform.parent = transform;
	}
	
	public void OnTriggerEnter(Collider other) {
		if( other.gameObject.layer == 19 ) {
			if( other.name.Equals("rev_on") ) {
				m_reverbZone.enabled = true;
			}else if( other.name.Equals("rev_off") ) {
				m_reverbZone.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Also called by OnGameEnd.
	/// </summary>
	public void Reset() {
		m_reverbZone.enabled = false;
	}
	
	private void OnGameEnd(DMEvent evt) {
		Reset();
	}
}
