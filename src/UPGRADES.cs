/*
 * The upgrade rules: each upgrade's panel (category) and the figure it improves (type), how much of
 * a car's figure the upgrades can add, and how that share is split over the upgrades and stages.
 * When every stage of every upgrade of a type is bought, the car reaches its full figure.
 * Also what each stage costs, and the preview of a stage on offer that the upgrade screen shows.
 */
public class UPGRADES
{
	/// <summary>
	/// How far the acceleration tuning slider moves acceleration and top speed, at either end.
	/// </summary>
	public const float SLIDER_ACCEL_TS_VALUE = 0.05f;

	/// <summary>
	/// The figure each eUpgrade improves.
	/// </summary>
	private static readonly eUpgradeType[] ar_upgradeType = new eUpgradeType[]
	{
		eUpgradeType.Acceleration,	// AirFilter
		eUpgradeType.TopSpeed,		// Exhaust
		eUpgradeType.TopSpeed,		// ECU
		eUpgradeType.Acceleration,	// EngineOil
		eUpgradeType.Acceleration,	// Clutch
		eUpgradeType.TopSpeed,		// Lubricants
		eUpgradeType.TopSpeed,		// Transmission
		eUpgradeType.Acceleration,	// Flywheel
		eUpgradeType.Handling,		// Tires
		eUpgradeType.Handling,		// Suspension
		eUpgradeType.Braking,		// Handbrake
		eUpgradeType.Braking		// WeightReduction
	};

	/// <summary>
	/// The share of a figure that the upgrades add to the first car, per eUpgradeType; the rest is the
	/// stock car.
	/// </summary>
	private static readonly float[] ar_upgradeMaxValue = new float[] { 0.30f, 0.25f, 0.30f, 0.30f };

	/// <summary>
	/// A car later in the unlock order comes nearer its full figures stock: its upgrades' share drops,
	/// by this part of it for the last car.
	/// </summary>
	private const float LAST_CAR_SHARE_DROP = 0.5f;

	/// <summary>
	/// How one upgrade's share is split over its stages, per eUpgradeStage (None adds nothing).
	/// </summary>
	private static readonly float[] ar_stageShare = new float[] { 0f, 0.15f, 0.20f, 0.30f, 0.35f };

	/// <summary>
	/// Per upgrade and stage, the part of its type's upgrade share; filled by InitValues.
	/// </summary>
	private static float[,] ar_upgradeValueRatio = new float[(int)eUpgrade.qty, (int)eUpgradeStage.qty];

	/// <summary>
	/// Splits each type's share evenly over the upgrades of that type.
	/// </summary>
	public static void InitValues()
	{
		int[] upgradesPerType = new int[ar_upgradeMaxValue.Length];
		for (int i = 0; i < (int)eUpgrade.qty; i++)
		{
			upgradesPerType[(int)ar_upgradeType[i]]++;
		}
		for (int i = 0; i < (int)eUpgrade.qty; i++)
		{
			for (int j = 0; j < (int)eUpgradeStage.qty; j++)
			{
				ar_upgradeValueRatio[i, j] = ar_stageShare[j] / upgradesPerType[(int)ar_upgradeType[i]];
			}
		}
	}

	public static eUpgradeCategory GetUpgradeCategory(eUpgrade upgrade)
	{
		if (upgrade < eUpgrade.Clutch)
		{
			return eUpgradeCategory.Performance;
		}
		if (upgrade < eUpgrade.Tires)
		{
			return eUpgradeCategory.DriveTrain;
		}
		return eUpgradeCategory.Handling;
	}

	public static eUpgradeType GetUpgradeType(eUpgrade upgrade)
	{
		return ar_upgradeType[(int)upgrade];
	}

	public static float GetCarUpgradeMaxValue(eCarType car, eUpgradeType type)
	{
		return ar_upgradeMaxValue[(int)type] * (1f - LAST_CAR_SHARE_DROP * CAR_SPECS.GetCarIndex(car) / (CAR_SPECS.GetProgressTotal() - 1));
	}

	public static float GetUpgradeValueRatio(eUpgrade upgrade, eUpgradeStage stage)
	{
		return ar_upgradeValueRatio[(int)upgrade, (int)stage];
	}

	/// <summary>
	/// The stage's price per eUpgradeCategory (rows) and eUpgradeStage (columns; None costs nothing).
	/// </summary>
	private static readonly int[,] ar_upgradePrice = new int[,]
	{
		{ 0, 500, 1000, 2000, 4000 },	// Performance
		{ 0, 400, 800, 1600, 3200 },	// DriveTrain
		{ 0, 300, 600, 1200, 2400 }	// Handling
	};

	/// <summary>
	/// The upgrade screen's preview per eUpgradeType: what the stage on offer would add to the figure.
	/// </summary>
	public static float[] TEMP_UPGRADE = new float[4];

	public static void FlushTempUpgrade()
	{
		System.Array.Clear(TEMP_UPGRADE, 0, TEMP_UPGRADE.Length);
	}

	public static int GetUpgradePrice(eUpgrade upgrade, eUpgradeStage stage)
	{
		return ar_upgradePrice[(int)GetUpgradeCategory(upgrade), (int)stage];
	}

	/// <summary>
	/// The points (percent of the current car's full figure, as the stats show it) that the upgrade
	/// adds up to this stage; 0 at None.
	/// </summary>
	public static int GetUpgradeValue(eUpgrade upgrade, eUpgradeStage stage)
	{
		float ratio = 0f;
		for (int j = (int)eUpgradeStage.Stage1; j <= (int)stage; j++)
		{
			ratio += ar_upgradeValueRatio[(int)upgrade, j];
		}
		return UnityEngine.Mathf.RoundToInt(100f * ratio * GetCarUpgradeMaxValue(CAR_SPECS.GetCurrentCar(), GetUpgradeType(upgrade)));
	}
}
