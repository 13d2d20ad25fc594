/*
 * A car's four performance figures, each between 0 and 1 (the stat bars' scale).
 */
public struct CarStats
{
	public float MaxAcceleration;
	public float MaxTopSpeed;
	public float MaxHandling;
	public float MaxBrake;

	/// <summary>
	/// Takes the arguments in the same order as each row of CAR_SPECS.ar_carMaxStats.
	/// </summary>
	public CarStats(float acceleration, float topSpeed, float handling, float braking)
	{
		MaxAcceleration = acceleration;
		MaxTopSpeed = topSpeed;
		MaxHandling = handling;
		MaxBrake = braking;
	}

	/// <summary>
	/// Picks the figure for an upgrade type; any value not matched above, Braking included, falls
	/// to the default and reads MaxBrake.
	/// </summary>
	public float GetStat(eUpgradeType type)
	{
		switch (type)
		{
			case eUpgradeType.Acceleration:
				return MaxAcceleration;
			case eUpgradeType.TopSpeed:
				return MaxTopSpeed;
			case eUpgradeType.Handling:
				return MaxHandling;
			default:
				return MaxBrake;
		}
	}
}
