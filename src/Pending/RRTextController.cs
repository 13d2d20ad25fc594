/*
 * Temporary: stands for src/RRTextController.cs, which joins the build with the text layout
 * (issue 11). The shop greys its buttons' labels through SetColor, which on a plain label (no
 * gradient, no glow) sets the colour of the label's material. The real class requires a TextMesh,
 * whose renderer draws the label. Delete this file when RRTextController.cs compiles.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))][RequireComponent(typeof(SpriteText))]public class RRTextController : MonoBehaviour
{
	public void SetColor(Color color)
	{
		GetComponent<Renderer>().material.SetColor("_Color", color);
	}
}
