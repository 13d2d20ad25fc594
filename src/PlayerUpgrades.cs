/*
 * The upgrades a profile has bought, per car: which stages of each upgrade, and whether all its
 * stages were unlocked at once. Kept in memory and saved through PlayerPrefsExt, one key per car
 * and upgrade (a bit per stage, and one for "all unlocked").
 */
public class Upgrades
{
	private const string KEY_CAR_UPGRADE = "CAR_UPGRADE_";
	private const int ALL_UNLOCKED_BIT = 1 << (int)eUpgradeStage.qty;

	public class UpgradeProgress
	{
		public int[] m_arUpgradeBits = new int[(int)eUpgrade.qty];

		public bool IsUpgradeStagePurchased(eUpgrade upgrade, eUpgradeStage stage)
		{
			return (m_arUpgradeBits[(int)upgrade] & (1 << (int)stage)) != 0;
		}

		public void SetUpgradeStagePurchased(eUpgrade upgrade, eUpgradeStage stage)
		{
			m_arUpgradeBits[(int)upgrade] |= 1 << (int)stage;
		}

		public bool IsUpgradeAllUnlocked(eUpgrade upgrade)
		{
			return (m_arUpgradeBits[(int)upgrade] & ALL_UNLOCKED_BIT) != 0;
		}

		public void SetUpgradeAllUnlocked(eUpgrade upgrade, bool isUnlocked)
		{
			if (isUnlocked)
			{
				m_arUpgradeBits[(int)upgrade] |= ALL_UNLOCKED_BIT;
			}
			else
			{
				m_arUpgradeBits[(int)upgrade] &= ~ALL_UNLOCKED_BIT;
			}
		}
	}

	private UpgradeProgress[] m_arProgress = new UpgradeProgress[(int)eCarType.qty];

	public Upgrades()
	{
		Reset();
	}

	public void Reset()
	{
		for (int i = 0; i < m_arProgress.Length; i++)
		{
			m_arProgress[i] = new UpgradeProgress();
		}
	}

	public UpgradeProgress GetUpgradeProgress(eCarType car)
	{
		return m_arProgress[(int)car];
	}

	private static string GetKey(int carIndex, int upgrade)
	{
		return KEY_CAR_UPGRADE + (eCarType)carIndex + "_" + (eUpgrade)upgrade;
	}

	/// <summary>
	/// Saves one car (its eCarType value), or every car with -1.
	/// </summary>
	public void SaveValuesToPlayerPrefsExt(int carIndex)
	{
		for (int i = 0; i < m_arProgress.Length; i++)
		{
			if (carIndex == -1 || carIndex == i)
			{
				for (int j = 0; j < (int)eUpgrade.qty; j++)
				{
					PlayerPrefsExt.SetInt(GetKey(i, j), m_arProgress[i].m_arUpgradeBits[j]);
				}
			}
		}
	}

	public void LoadValuesFromPlayerPrefsExt()
	{
		for (int i = 0; i < m_arProgress.Length; i++)
		{
			for (int j = 0; j < (int)eUpgrade.qty; j++)
			{
				m_arProgress[i].m_arUpgradeBits[j] = PlayerPrefsExt.GetInt(GetKey(i, j), 0);
			}
		}
	}

	/// <summary>
	/// What the bought stages add to one figure of the car.
	/// </summary>
	public float GetCarUpgradeAdd(eCarType car, eUpgradeType type)
	{
		float add = 0f;
		float range = UPGRADES.GetCarUpgradeMaxValue(car, type) * CAR_SPECS.GetCarMaxStats(car).GetStat(type);
		for (int i = 0; i < (int)eUpgrade.qty; i++)
		{
			if (UPGRADES.GetUpgradeType((eUpgrade)i) != type)
			{
				continue;
			}
			for (int j = (int)eUpgradeStage.Stage1; j < (int)eUpgradeStage.qty; j++)
			{
				if (m_arProgress[(int)car].IsUpgradeStagePurchased((eUpgrade)i, (eUpgradeStage)j))
				{
					add += UPGRADES.GetUpgradeValueRatio((eUpgrade)i, (eUpgradeStage)j) * range;
				}
			}
		}
		return add;
	}
}
