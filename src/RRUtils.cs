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

	/// <summary>
	/// Outlines a box in the editor (the game's layout aids; nothing is drawn in the game).
	/// </summary>
	public static void DrawGizmoBox(float left, float right, float top, float bottom)
	{
		Gizmos.DrawLine(new Vector3(left, top, 0f), new Vector3(right, top, 0f));
		Gizmos.DrawLine(new Vector3(right, top, 0f), new Vector3(right, bottom, 0f));
		Gizmos.DrawLine(new Vector3(right, bottom, 0f), new Vector3(left, bottom, 0f));
		Gizmos.DrawLine(new Vector3(left, bottom, 0f), new Vector3(left, top, 0f));
	}
}
