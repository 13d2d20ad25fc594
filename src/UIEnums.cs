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
