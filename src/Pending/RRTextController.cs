/*
 * Temporary: stands for src/RRTextController.cs, which joins the build with the text layout
 * (issue 11). The shop greys its buttons' labels through SetColor, which on a plain label (no
 * gradient, no glow) sets the colour of the label's material. The real class requires a TextMesh,
 * whose renderer draws the label. The extra screen's credits lay out their rows (UpdateText) and
 * fade them by TextHeight. Delete this file when RRTextController.cs compiles.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))][RequireComponent(typeof(SpriteText))]public class RRTextController : MonoBehaviour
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
		GetComponent<Renderer>().material.SetColor("_Color", color);
	}
}
