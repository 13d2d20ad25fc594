/*
 * What the career has unlocked: cars and tracks (kept by CAR_SPECS and TRACKS) and the upgrade
 * stages, saved through PlayerPrefsExt. A fresh career has the first car, the first track and the
 * first stage of every upgrade; races unlock the further stages.
 */
using System.Collections.Generic;

public class UNLOCKING
{
	private const string KEY_UPGRADE_UNLOCKED = "UPGRADE_UNLOCKED_";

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
