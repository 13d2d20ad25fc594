/*
 * The wheels' paints, the same for every wheel model, and the wheel models a car wears.
 */
using UnityEngine;

public class WHEEL_SPECS
{
	private const string WHEEL_MODEL_PATH = "Prefabs/Cars/Wheels/wheel_";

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

	/// <summary>
	/// Puts the costume's wheel model on each of the car's wheels, in place of the one it wore.
	/// </summary>
	public static void ApplyWheelShader(GameObject car, eCarType carType, bool isShowRoom, CarCostume costume)
	{
		for (int i = 0; i <= (int)eCarWheel.RearRight; i++)
		{
			Transform wheel = car.transform.Find(CAR_SPECS.GetWheelName((eCarWheel)i));
			foreach (Transform old in wheel)
			{
				Object.Destroy(old.gameObject);
			}
			GameObject model = Object.Instantiate(Resources.Load(WHEEL_MODEL_PATH + costume.wheel)) as GameObject;
			model.transform.parent = wheel;
			model.transform.localPosition = Vector3.zero;
		}
	}
}
