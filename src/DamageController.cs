/*
 * The HUD's damage bar (HUD_DAMAGEBAR/DAMAGE): its length follows the player car's damage.
 */
using UnityEngine;

public class DamageController : MonoBehaviour
{
	private Transform m_bar;

	void Start()
	{
		m_bar = GameUtil.FindChildByName(gameObject, "HUD_DAMAGEBAR").transform.Find("DAMAGE");
	}

	void Update()
	{
		carController car = GameController.GetInstance().GetPlayer();
		if (car != null)
		{
			m_bar.localScale = new Vector3(car.Damage, 1f, 1f);
		}
	}
}
