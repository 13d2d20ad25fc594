/*
 * The UI's enums: screen resolution classes, where the UI prefabs are loaded from, the popup kinds
 * and what a pad navigation step does.
 */

/// <summary>
/// UIInvalid asks for the class of the current screen (see CONST.GetResolutionText).
/// </summary>
public enum UIType : int
{
	UIInvalid = 0,
	UIRetina,
	UIIpad,
	UIIpadRetina,
	UIIphone5
}

/// <summary>
/// The tabs of the vehicle selection, and its photo mode.
/// </summary>
public enum eVehicleSelectionState : int
{
	None = 0,
	VehicleSelection,
	StageSelection,
	WheelSelection,
	WindowTintSelection,
	SpoilerSelection,
	CameraShots
}

/// <summary>
/// A stat panel's bars, as its children EMPTY (0), CARMAX, PREVIEW and FULL.
/// </summary>
public enum eUIBarType : int
{
	UI_BAR_CARMAX = 1,
	UI_BAR_PREVIEW = 2,
	UI_BAR_MAIN = 3
}

public enum eUIResourceLoader : int
{
	ResourcesDirectory = 0,
	StreamingDirectory,
	LocalAssetBundleDirectory
}

/// <summary>
/// NoPopUp is the default value: no popup is shown.
/// </summary>
public enum PopupType : int
{
	NoPopUp = 0,
	InfoPopup,
	QueryPopUp,
	RewardPopup
}

public enum NavigationAction : int
{
	HighLightItem = 0,
	SelectItem
}

/// <summary>
/// The extra screen's tabs.
/// </summary>
public enum eExtraStat : int
{
	credit = 0,
	partner,
	sound
}

/// <summary>
/// The upgrade screen's tabs; in lower case, the names of the purchase popup's item groups.
/// </summary>
public enum eVehicleUpgradeState : int
{
	None = 0,
	TuningUpgrade,
	EngineUpgrade,
	DriveTrainUpgrade,
	HandlingUpgrade
}
