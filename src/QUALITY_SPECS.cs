/*
 * What the device class allows. Slow devices load the low-resolution version of a track scene and
 * large-screen devices the large one; every other class, a desktop included, the plain scene.
 * The slow classes also get the low track quality, without the race's extras (dynamic objects,
 * sliding HUD bonus texts, volumetric headlights, the other cars' suspension, the full-size
 * minimap moved every frame); the replay recorder (Kamcord) is an iOS feature.
 * Slow devices also draw no glow under the texts and filter the fonts' textures by point.
 */
using UnityEngine;

public enum eTrackQuality : int
{
	low = 0,
	high
}

public class QUALITY_SPECS
{
	public static eTrackQuality GetTrackQuality()
	{
		return GetTrackQualitySuffix() == "_lowres" ? eTrackQuality.low : eTrackQuality.high;
	}

	public static bool HasDynamicObjects()
	{
		return GetTrackQuality() == eTrackQuality.high;
	}

	public static bool HasHUDBonusSlidingEffect()
	{
		return GetTrackQuality() == eTrackQuality.high;
	}

	public static bool HasKamcord()
	{
		return false;
	}

	/// <summary>
	/// The headlights' volumetric cones (which need the camera's depth texture): on the high track
	/// quality, or when forced.
	/// </summary>
	public static bool HasVolumetricConeLight(bool isForced)
	{
		return isForced || GetTrackQuality() == eTrackQuality.high;
	}

	public enum eSuspensionQualityType : int
	{
		none = 0,
		full
	}

	/// <summary>
	/// The player's car has its wheels' suspension everywhere, the other cars only on the high track
	/// quality.
	/// </summary>
	public static eSuspensionQualityType GetSuspensionQuality(eCarDriver driver)
	{
		return driver == eCarDriver.player || GetTrackQuality() == eTrackQuality.high ? eSuspensionQualityType.full : eSuspensionQualityType.none;
	}

	/// <summary>
	/// The minimap moves every frame, on the low track quality every third.
	/// </summary>
	public static int GetCurrentMaskMapFrameSkip()
	{
		return GetTrackQuality() == eTrackQuality.high ? 1 : 3;
	}

	/// <summary>
	/// The minimap's full-size track images, or on the low track quality the half-size ones.
	/// </summary>
	public static bool HasMaskMapFullSize()
	{
		return GetTrackQuality() == eTrackQuality.high;
	}

	public static bool HasIngameGlow()
	{
		return GetTrackQuality() == eTrackQuality.high;
	}

	public static FilterMode GetFontFilterMode()
	{
		return HasIngameGlow() ? FilterMode.Bilinear : FilterMode.Point;
	}

	public static string GetTrackQualitySuffix()
	{
		switch (CONST.DEVICE_CLASS)
		{
			case eDeviceClassDMO.AndroidSlowDevice:
			case eDeviceClassDMO.AndroidSlowLargeDevice:
			case eDeviceClassDMO.SlowDevice:
			case eDeviceClassDMO.WP8LowDevice:
			case eDeviceClassDMO.MetroRTDevice:
				return "_lowres";
			case eDeviceClassDMO.AndroidMediLargeDevice:
			case eDeviceClassDMO.AndroidFastLargeDevice:
			case eDeviceClassDMO.MediumDevice_Large:
			case eDeviceClassDMO.FastDevice_Large:
				return "_large";
			default:
				return string.Empty;
		}
	}
}
