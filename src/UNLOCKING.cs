/*
 * What the career has unlocked: cars and tracks (kept by CAR_SPECS and TRACKS) and the upgrade
 * stages, saved through PlayerPrefsExt. A fresh career has the first car, the first track and the
 * first stage of every upgrade; races unlock the further stages.
 * The vehicle selection's items (eItemKeys), each car's window tints and body colours and each
 * wheel's colours are bought with cash; the first of each (stock wheel, no spoiler, clear windows,
 * colour 0) is free.
 */
using System.Collections.Generic;

public class UNLOCKING
{
	private const string KEY_UPGRADE_UNLOCKED = "UPGRADE_UNLOCKED_";
	private const string KEY_ITEM_UNLOCKED = "ITEM_UNLOCKED_";
	private const string KEY_WINDOW_UNLOCKED = "WINDOW_UNLOCKED_";
	private const string KEY_CAR_COLOR_UNLOCKED = "CAR_COLOR_UNLOCKED_";
	private const string KEY_WHEEL_COLOR_UNLOCKED = "WHEEL_COLOR_UNLOCKED_";

	public const int BODYCOLOR_PRICE = 500;
	public const int WHEELCOLOR_PRICE = 250;
	public const int WINDOWCOLOR_PRICE = 750;

	/// <summary>
	/// Lets the current car buy every stage of one panel's four upgrades, whatever the career has
	/// unlocked so far.
	/// </summary>
	public const int UNLOCK_ALL_PRICE = 1500;

	/// <summary>
	/// Per car: the car itself (its stock body), then its three body kits.
	/// </summary>
	public static readonly Dictionary<eCarType, int[]> STAGE_PRICE = new Dictionary<eCarType, int[]>
	{
		{ eCarType.car_tomahawk_600gt, new int[] { 0, 1500, 2500, 4000 } },
		{ eCarType.car_intenza_gs, new int[] { 8000, 1500, 2500, 4000 } },
		{ eCarType.car_mizuchi_srz, new int[] { 12000, 2000, 3000, 5000 } },
		{ eCarType.car_radia_helix, new int[] { 16000, 2500, 4000, 6500 } },
		{ eCarType.car_kodora_turbo, new int[] { 20000, 3000, 5000, 8000 } },
		{ eCarType.car_oceana_lx, new int[] { 25000, 4000, 6000, 10000 } },
		{ eCarType.car_wada_r2, new int[] { 30000, 4500, 7500, 12000 } },
		{ eCarType.car_rohr_turbo, new int[] { 36000, 5500, 9000, 14500 } },
		{ eCarType.car_elixa_m12, new int[] { 42000, 6500, 10500, 17000 } },
		{ eCarType.car_stinger_gts, new int[] { 50000, 7500, 12500, 20000 } },
		{ eCarType.car_kommando_gto, new int[] { 58000, 8500, 14500, 23000 } },
		{ eCarType.car_avaneo_turbo, new int[] { 66000, 10000, 16500, 26500 } },
		{ eCarType.car_combusta_ls, new int[] { 75000, 11000, 19000, 30000 } },
		{ eCarType.car_tensio_gtx, new int[] { 85000, 13000, 21000, 34000 } },
		{ eCarType.car_hydra_gsr, new int[] { 95000, 14000, 24000, 38000 } },
		{ eCarType.car_tomahawk_69, new int[] { 110000, 16500, 27500, 44000 } },
		{ eCarType.car_vampire_svx, new int[] { 125000, 19000, 31000, 50000 } },
		{ eCarType.car_kunna_zxr, new int[] { 140000, 21000, 35000, 56000 } },
		{ eCarType.car_macero_gt, new int[] { 160000, 24000, 40000, 64000 } },
		{ eCarType.car_namazu_gts, new int[] { 180000, 27000, 45000, 72000 } },
		{ eCarType.car_vulture, new int[] { 250000, 37500, 62500, 100000 } }
	};

	/// <summary>
	/// Per car: no spoiler, then its three spoilers.
	/// </summary>
	public static readonly Dictionary<eCarType, int[]> SPOILER_PRICE = new Dictionary<eCarType, int[]>
	{
		{ eCarType.car_tomahawk_600gt, new int[] { 0, 1000, 1000, 1500 } },
		{ eCarType.car_intenza_gs, new int[] { 0, 1000, 1000, 1500 } },
		{ eCarType.car_mizuchi_srz, new int[] { 0, 1000, 1500, 2000 } },
		{ eCarType.car_radia_helix, new int[] { 0, 1500, 2000, 2500 } },
		{ eCarType.car_kodora_turbo, new int[] { 0, 1500, 2500, 3000 } },
		{ eCarType.car_oceana_lx, new int[] { 0, 2000, 3000, 4000 } },
		{ eCarType.car_wada_r2, new int[] { 0, 2500, 3500, 5000 } },
		{ eCarType.car_rohr_turbo, new int[] { 0, 3000, 4500, 6000 } },
		{ eCarType.car_elixa_m12, new int[] { 0, 3500, 5000, 6500 } },
		{ eCarType.car_stinger_gts, new int[] { 0, 4000, 6000, 8000 } },
		{ eCarType.car_kommando_gto, new int[] { 0, 4500, 7000, 9500 } },
		{ eCarType.car_avaneo_turbo, new int[] { 0, 5500, 8000, 10500 } },
		{ eCarType.car_combusta_ls, new int[] { 0, 6000, 9000, 12000 } },
		{ eCarType.car_tensio_gtx, new int[] { 0, 7000, 10000, 13500 } },
		{ eCarType.car_hydra_gsr, new int[] { 0, 7500, 11500, 15000 } },
		{ eCarType.car_tomahawk_69, new int[] { 0, 9000, 13000, 17500 } },
		{ eCarType.car_vampire_svx, new int[] { 0, 10000, 15000, 20000 } },
		{ eCarType.car_kunna_zxr, new int[] { 0, 11000, 17000, 22500 } },
		{ eCarType.car_macero_gt, new int[] { 0, 13000, 19000, 25500 } },
		{ eCarType.car_namazu_gts, new int[] { 0, 14500, 21500, 29000 } },
		{ eCarType.car_vulture, new int[] { 0, 20000, 30000, 40000 } }
	};

	/// <summary>
	/// The wheels in order, the stock wheel first.
	/// </summary>
	private static readonly int[] ar_wheelPrices = new int[]
	{
		0,
		1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000,
		1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500, 1500,
		2000, 2000, 2000, 2000, 2000, 2000, 2000, 2000, 2000, 2000,
		3000, 3000, 3000, 3000, 3000, 3000, 3000, 3000, 3000, 3000, 3000
	};

	public static readonly Dictionary<eItemKeys, int> WHEEL_PRICE = new Dictionary<eItemKeys, int>();

	/// <summary>
	/// The analytics event of each car's customisation: the car's type name.
	/// </summary>
	public static readonly Dictionary<eCarType, string> CAR_ANALYTICS_KEY = new Dictionary<eCarType, string>();

	/// <summary>
	/// Each track's game-network leaderboard: the track's name (the platform's ids are not known).
	/// </summary>
	public static readonly Dictionary<eTrack, string> GC_KEYS = new Dictionary<eTrack, string>();

	static UNLOCKING()
	{
		for (int i = 0; i < ar_wheelPrices.Length; i++)
		{
			WHEEL_PRICE[eItemKeys.wheel_first + i] = ar_wheelPrices[i];
		}
		for (int i = 0; i < (int)eCarType.qty; i++)
		{
			CAR_ANALYTICS_KEY[(eCarType)i] = ((eCarType)i).ToString();
		}
		for (eTrack track = eTrack.japan1; track < eTrack.MAX; track++)
		{
			TRACK_ANALYTICS_KEY[track] = "Track_" + track;
			GC_KEYS[track] = track.ToString();
		}
	}

	/// <summary>
	/// Cash that buys a locked track; the last four career tracks are the premium ones.
	/// </summary>
	public static readonly Dictionary<eTrack, int> TRACK_PRICE = new Dictionary<eTrack, int>
	{
		{ eTrack.japan1, 0 },
		{ eTrack.japan2, 4000 },
		{ eTrack.japan3, 8000 },
		{ eTrack.canyon1, 12000 },
		{ eTrack.canyon2, 16000 },
		{ eTrack.canyon3, 20000 },
		{ eTrack.sanfrancisco1, 25000 },
		{ eTrack.sanfrancisco2, 30000 },
		{ eTrack.sanfrancisco3, 40000 },
		{ eTrack.alps1, 50000 },
		{ eTrack.alps2, 60000 },
		{ eTrack.alps3, 75000 },
		{ eTrack.parking, 0 }
	};

	/// <summary>
	/// The analytics event of each track's medals.
	/// </summary>
	public static readonly Dictionary<eTrack, string> TRACK_ANALYTICS_KEY = new Dictionary<eTrack, string>();

	/// <summary>
	/// Per career track (in the unlock order), the upgrades that its gold, silver and bronze medals
	/// unlock a further stage of, the first time each is won: every upgrade three times over the
	/// twelve tracks, up to its fourth stage.
	/// </summary>
	public static readonly eUpgrade[][] UPGRADE_UNLOCK = new eUpgrade[][]
	{
		new eUpgrade[] { eUpgrade.AirFilter, eUpgrade.Tires, eUpgrade.Clutch },
		new eUpgrade[] { eUpgrade.Exhaust, eUpgrade.Suspension, eUpgrade.Lubricants },
		new eUpgrade[] { eUpgrade.ECU, eUpgrade.Handbrake, eUpgrade.Transmission },
		new eUpgrade[] { eUpgrade.EngineOil, eUpgrade.WeightReduction, eUpgrade.Flywheel },
		new eUpgrade[] { eUpgrade.AirFilter, eUpgrade.Tires, eUpgrade.Clutch },
		new eUpgrade[] { eUpgrade.Exhaust, eUpgrade.Suspension, eUpgrade.Lubricants },
		new eUpgrade[] { eUpgrade.ECU, eUpgrade.Handbrake, eUpgrade.Transmission },
		new eUpgrade[] { eUpgrade.EngineOil, eUpgrade.WeightReduction, eUpgrade.Flywheel },
		new eUpgrade[] { eUpgrade.AirFilter, eUpgrade.Tires, eUpgrade.Clutch },
		new eUpgrade[] { eUpgrade.Exhaust, eUpgrade.Suspension, eUpgrade.Lubricants },
		new eUpgrade[] { eUpgrade.ECU, eUpgrade.Handbrake, eUpgrade.Transmission },
		new eUpgrade[] { eUpgrade.EngineOil, eUpgrade.WeightReduction, eUpgrade.Flywheel }
	};

	private static string GetUpgradeKey(eUpgrade upgrade, eUpgradeStage stage)
	{
		return KEY_UPGRADE_UNLOCKED + upgrade + "_" + stage;
	}

	/// <summary>
	/// Stage None is never locked.
	/// </summary>
	public static bool IsLocked(eUpgrade upgrade, eUpgradeStage stage)
	{
		if (stage == eUpgradeStage.None)
		{
			return false;
		}
		return !PlayerPrefsExt.GetBool(GetUpgradeKey(upgrade, stage), false);
	}

	public static void UnlockUpgrade(eUpgrade upgrade, eUpgradeStage stage)
	{
		if (stage != eUpgradeStage.None)
		{
			PlayerPrefsExt.SetBool(GetUpgradeKey(upgrade, stage), true);
		}
	}

	/// <summary>
	/// A car key asks CAR_SPECS; the stock wheel and each car's "no spoiler" are never locked.
	/// </summary>
	public static bool IsLocked(eItemKeys item)
	{
		if (item >= eItemKeys.car_first && item < eItemKeys.bodykit_first)
		{
			return CAR_SPECS.IsCarLocked(item - eItemKeys.car_first);
		}
		if (item == eItemKeys.wheel_first || (item >= eItemKeys.spoiler_first && (item - eItemKeys.spoiler_first) % (int)eCarSpoiler.qty == 0))
		{
			return false;
		}
		return !PlayerPrefsExt.GetBool(KEY_ITEM_UNLOCKED + (int)item, false);
	}

	public static void UnlockItem(eItemKeys item)
	{
		if (item >= eItemKeys.car_first && item < eItemKeys.bodykit_first)
		{
			CAR_SPECS.UnlockCar(item - eItemKeys.car_first);
		}
		else
		{
			PlayerPrefsExt.SetBool(KEY_ITEM_UNLOCKED + (int)item, true);
		}
	}

	public static bool IsWindowLocked(eCarType car, int window)
	{
		return window != 0 && !PlayerPrefsExt.GetBool(KEY_WINDOW_UNLOCKED + car + "_" + window, false);
	}

	public static void UnlockWindow(eCarType car, int window)
	{
		PlayerPrefsExt.SetBool(KEY_WINDOW_UNLOCKED + car + "_" + window, true);
	}

	public static bool IsCarColorLocked(eCarType car, int color)
	{
		return color != 0 && !PlayerPrefsExt.GetBool(KEY_CAR_COLOR_UNLOCKED + car + "_" + color, false);
	}

	public static void UnlockCarColor(eCarType car, int color)
	{
		PlayerPrefsExt.SetBool(KEY_CAR_COLOR_UNLOCKED + car + "_" + color, true);
	}

	public static bool IsWheelColorLocked(int wheel, int color)
	{
		return color != 0 && !PlayerPrefsExt.GetBool(KEY_WHEEL_COLOR_UNLOCKED + wheel + "_" + color, false);
	}

	public static void UnlockWheelColor(int wheel, int color)
	{
		PlayerPrefsExt.SetBool(KEY_WHEEL_COLOR_UNLOCKED + wheel + "_" + color, true);
	}

	public static string GetStageName(int stage)
	{
		return stage == 0 ? "STOCK BODY" : "BODY KIT " + stage;
	}

	public static string GetWheelName(int wheel)
	{
		return wheel == 0 ? "STOCK WHEELS" : "WHEELS " + wheel;
	}

	public static string GetWindowName(int window)
	{
		return window == 0 ? "CLEAR WINDOWS" : "WINDOW TINT " + window;
	}

	public static string GetSpoilerName(eCarType car, int spoiler)
	{
		return spoiler == 0 ? "NO SPOILER" : "SPOILER " + spoiler;
	}

	/// <summary>
	/// Locks everything, then opens what every career starts with.
	/// </summary>
	public static void SetFreshProfile()
	{
		for (int i = 0; i < (int)eCarType.qty; i++)
		{
			CAR_SPECS.LockCar(i);
		}
		for (int i = 0; i < (int)eTrack.MAX; i++)
		{
			TRACKS.LockTrack(i);
		}
		for (int i = 0; i < (int)eUpgrade.qty; i++)
		{
			for (int j = (int)eUpgradeStage.Stage1; j < (int)eUpgradeStage.qty; j++)
			{
				PlayerPrefsExt.SetBool(GetUpgradeKey((eUpgrade)i, (eUpgradeStage)j), false);
			}
		}
		Initialize();
	}

	/// <summary>
	/// Opens what every career has: the first car, the first track and the first stage of every
	/// upgrade.
	/// </summary>
	public static void Initialize()
	{
		CAR_SPECS.UnlockCar(0);
		TRACKS.UnlockTrack(0);
		for (int i = 0; i < (int)eUpgrade.qty; i++)
		{
			UnlockUpgrade((eUpgrade)i, eUpgradeStage.Stage1);
		}
	}

	public static void UnlockAll()
	{
		for (int i = 0; i < (int)eCarType.qty; i++)
		{
			CAR_SPECS.UnlockCar(i);
		}
		for (int i = 0; i < (int)eTrack.MAX; i++)
		{
			TRACKS.UnlockTrack(i);
		}
		for (int i = 0; i < (int)eUpgrade.qty; i++)
		{
			for (int j = (int)eUpgradeStage.Stage1; j < (int)eUpgradeStage.qty; j++)
			{
				UnlockUpgrade((eUpgrade)i, (eUpgradeStage)j);
			}
		}
	}
}
