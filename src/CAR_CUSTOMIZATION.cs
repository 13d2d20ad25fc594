/*
 * Each car's costume, saved through PlayerPrefsExt one part per key (the car's name and the part's
 * name; a wheel colour is kept per wheel, under "WheelColor" and the wheel's index). A fresh career
 * has every car in its stock look: every part 0. Also paints a car's parts and dresses its model.
 */
using UnityEngine;

public class CAR_CUSTOMIZATION
{
	// The parts the vehicle select saves under their eCostumePart names; the body colour has none.
	private const string PART_BODY_KIT = nameof(eCostumePart.BodyKit);
	private const string PART_BODY_COLOR = "BodyColor";
	private const string PART_WHEEL = nameof(eCostumePart.Wheel);
	private const string PART_WHEEL_COLOR = nameof(eCostumePart.WheelColor);
	private const string PART_WINDOW_TINT = nameof(eCostumePart.WindowTint);
	private const string PART_SPOILER_KIT = nameof(eCostumePart.SpoilerKit);

	// The object names of a car model's spoilers and window tint layer.
	private const string SPOILER_NAME = "spoiler_";
	private const string WINDOW_TINT_NAME = "window_tint";

	private static string GetKey(eCarType car, string part)
	{
		return "COSTUME_" + car + "_" + part;
	}

	public static CarCostume GetCarCostume(eCarType car)
	{
		CarCostume costume = new CarCostume();
		costume.bodyKit = PlayerPrefsExt.GetInt(GetKey(car, PART_BODY_KIT), 0);
		costume.bodyColor = PlayerPrefsExt.GetInt(GetKey(car, PART_BODY_COLOR), 0);
		costume.wheel = PlayerPrefsExt.GetInt(GetKey(car, PART_WHEEL), 0);
		costume.wheelColor = GetWheelColor(car, costume.wheel);
		costume.windowColor = PlayerPrefsExt.GetInt(GetKey(car, PART_WINDOW_TINT), 0);
		costume.spoiler = PlayerPrefsExt.GetInt(GetKey(car, PART_SPOILER_KIT), 0);
		return costume;
	}

	/// <summary>
	/// The car's body paint: an index into CAR_SPECS.GetCarSpecs(car).Colors.
	/// </summary>
	public static int GetPlayerCarColorIndex(eCarType car)
	{
		return GetCarCostume(car).bodyColor;
	}

	/// <summary>
	/// Paints one part of a car ("car" the body, "wheel" the wheels, "window" the glass): the mask
	/// colour of each of the car's materials named after that part.
	/// </summary>
	public static void CustomizeMaskColor(ref GameObject car, Color color, string part)
	{
		foreach (Renderer renderer in car.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.materials)
			{
				if (material.name.StartsWith(part))
				{
					material.SetColor("_MaskColor", color);
				}
			}
		}
	}

	public static void SetCarCostume(eCarType car, CarCostume costume)
	{
		PlayerPrefsExt.SetInt(GetKey(car, PART_BODY_KIT), costume.bodyKit);
		PlayerPrefsExt.SetInt(GetKey(car, PART_BODY_COLOR), costume.bodyColor);
		PlayerPrefsExt.SetInt(GetKey(car, PART_WHEEL), costume.wheel);
		PlayerPrefsExt.SetInt(GetKey(car, PART_WHEEL_COLOR + costume.wheel), costume.wheelColor);
		PlayerPrefsExt.SetInt(GetKey(car, PART_WINDOW_TINT), costume.windowColor);
		PlayerPrefsExt.SetInt(GetKey(car, PART_SPOILER_KIT), costume.spoiler);
	}

	/// <summary>
	/// Saves one part; part is an eCostumePart's name (with the wheel's index for a wheel colour).
	/// </summary>
	public static void SetCarCostumePart(eCarType car, string part, int value)
	{
		PlayerPrefsExt.SetInt(GetKey(car, part), value);
	}

	public static void SetCarColorIndex(eCarType car, int colorIndex)
	{
		SetCarCostumePart(car, PART_BODY_COLOR, colorIndex);
	}

	public static int GetWheelColor(eCarType car, int wheel)
	{
		return PlayerPrefsExt.GetInt(GetKey(car, PART_WHEEL_COLOR + wheel), 0);
	}

	/// <summary>
	/// The wheels besides the stock one (eItemKeys: 85 is the stock wheel, 86 to 126 the others).
	/// </summary>
	public static int GetWheelCount()
	{
		return eItemKeys.spoiler_first - eItemKeys.wheel_first - 1;
	}

	/// <summary>
	/// Tinted windows (any but the first, clear glass) show the car's tint layer.
	/// </summary>
	public static void CustomizeCarWindowInit(ref GameObject car, int windowIndex, bool isShowRoom)
	{
		car.transform.Find(WINDOW_TINT_NAME).gameObject.SetActive(windowIndex > 0);
	}

	/// <summary>
	/// Shows the car's spoiler of that index (0: none) and hides the others.
	/// </summary>
	public static void CustomizeCarSpoiler(ref GameObject car, eCarType carType, int spoiler, bool isShowRoom)
	{
		for (int i = 1; i < (int)eCarSpoiler.qty; i++)
		{
			car.transform.Find(SPOILER_NAME + i).gameObject.SetActive(i == spoiler);
		}
	}

	public static void SetFreshProfile()
	{
		for (int i = 0; i < (int)eCarType.qty; i++)
		{
			SetCarCostume((eCarType)i, new CarCostume());
		}
	}

	/// <summary>
	/// An opponent's look when none is known: the stock parts in random colours among the first few.
	/// </summary>
	public static CarCostume GetRandomCostume(eCarType car)
	{
		CarCostume costume = new CarCostume();
		costume.bodyColor = UnityEngine.Random.Range(0, RANDOM_COLORS);
		costume.wheelColor = UnityEngine.Random.Range(0, RANDOM_COLORS);
		return costume;
	}

	private const int RANDOM_COLORS = 4;
}
