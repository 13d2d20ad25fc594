/*
 * Each car's costume, saved through PlayerPrefsExt one part per key (the car's name and the part's
 * name). A fresh career has every car in its stock look: every part 0.
 */
public class CAR_CUSTOMIZATION
{
	private const string PART_BODY_KIT = "BodyKit";
	private const string PART_BODY_COLOR = "BodyColor";
	private const string PART_WHEEL = "Wheel";
	private const string PART_WHEEL_COLOR = "WheelColor";
	private const string PART_WINDOW_TINT = "WindowTint";
	private const string PART_SPOILER_KIT = "SpoilerKit";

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
		costume.wheelColor = PlayerPrefsExt.GetInt(GetKey(car, PART_WHEEL_COLOR), 0);
		costume.windowColor = PlayerPrefsExt.GetInt(GetKey(car, PART_WINDOW_TINT), 0);
		costume.spoiler = PlayerPrefsExt.GetInt(GetKey(car, PART_SPOILER_KIT), 0);
		return costume;
	}

	public static void SetCarCostume(eCarType car, CarCostume costume)
	{
		PlayerPrefsExt.SetInt(GetKey(car, PART_BODY_KIT), costume.bodyKit);
		PlayerPrefsExt.SetInt(GetKey(car, PART_BODY_COLOR), costume.bodyColor);
		PlayerPrefsExt.SetInt(GetKey(car, PART_WHEEL), costume.wheel);
		PlayerPrefsExt.SetInt(GetKey(car, PART_WHEEL_COLOR), costume.wheelColor);
		PlayerPrefsExt.SetInt(GetKey(car, PART_WINDOW_TINT), costume.windowColor);
		PlayerPrefsExt.SetInt(GetKey(car, PART_SPOILER_KIT), costume.spoiler);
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
