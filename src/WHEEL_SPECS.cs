/*
 * The wheels' paints, the same for every wheel model.
 */
using UnityEngine;

public class WHEEL_SPECS
{
	private static readonly Color[] ar_wheelColors = new Color[]
	{
		new Color(0.80f, 0.80f, 0.80f),	// silver
		new Color(0.08f, 0.08f, 0.08f),	// black
		new Color(0.95f, 0.95f, 0.95f),	// white
		new Color(0.85f, 0.70f, 0.45f),	// gold
		new Color(0.40f, 0.40f, 0.42f),	// gunmetal
		new Color(0.75f, 0.05f, 0.05f),	// red
		new Color(0.05f, 0.20f, 0.75f),	// blue
		new Color(0.45f, 0.30f, 0.15f)	// bronze
	};

	public static Color[] GetWheelColors()
	{
		return ar_wheelColors;
	}
}
