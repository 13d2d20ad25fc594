/// <summary>
/// Achievement kinds with fixed integer values: time limit, drift length and combo.
/// </summary>
public enum eAchievementType : int
{
	underXmin = 0,
	driftLen = 1,
	minCombo = 2,
}
