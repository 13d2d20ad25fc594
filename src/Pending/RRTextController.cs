/*
 * Temporary: stands for src/RRTextController.cs, which joins the build with the text layout
 * (issue 11). The extra screen names it only in its credits scroll, which nothing starts yet.
 * Delete this file when RRTextController.cs compiles.
 */
using UnityEngine;

public class RRTextController : MonoBehaviour
{
	public float TextHeight
	{
		get { return 0f; }
	}

	public void UpdateText()
	{
	}

	public void SetColor(Color color)
	{
	}
}
