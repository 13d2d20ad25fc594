/*
 * Temporary: stands for src/AlignAfterLabel.cs, which joins the build with the text layout
 * (issue 11). The race's combo texts ask a label for it and reposition through it; no label in the
 * race has one yet. Delete this file when AlignAfterLabel.cs compiles.
 */
using UnityEngine;

public class AlignAfterLabel : MonoBehaviour
{
	public void Reposition()
	{
	}
}
