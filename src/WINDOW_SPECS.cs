/*
 * The window tints: clear glass, then darker and coloured tints.
 */
using UnityEngine;

public class WINDOW_SPECS
{
	private static readonly Color[] ar_windowColors = new Color[]
	{
		new Color(0.60f, 0.65f, 0.70f, 0.35f),	// clear
		new Color(0.30f, 0.30f, 0.30f, 0.60f),	// smoke
		new Color(0.05f, 0.05f, 0.05f, 0.85f),	// limo black
		new Color(0.10f, 0.25f, 0.45f, 0.60f),	// blue
		new Color(0.10f, 0.35f, 0.15f, 0.60f),	// green
		new Color(0.55f, 0.40f, 0.10f, 0.60f)	// amber
	};

	public static int GetWindowColorCount()
	{
		return ar_windowColors.Length;
	}

	public static Color[] GetWindowColors()
	{
		return ar_windowColors;
	}
}
