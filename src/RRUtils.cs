/*
 * Small scene helpers of the studio's screens.
 */
using UnityEngine;

public class RRUtils
{
	/// <summary>
	/// Shows or hides the direct child of that name, when there is one.
	/// </summary>
	public static void TrySetChildActive(GameObject parent, string childName, bool active)
	{
		Transform child = parent.transform.Find(childName);
		if (child != null)
		{
			child.gameObject.SetActive(active);
		}
	}
}
