/*
 * The analytics events the game logs (eLocalyticsEventTag) and the keys of their parameters
 * (eLocalyticsKey); their names are sent as they are written.
 */
public enum eLocalyticsEventTag : int
{
	SpeedShop,
	Partners,
	SoundTrack
}

public enum eLocalyticsKey : int
{
	IAPSelected,
	IAPPurchased,
	IAPFailed,
	Sponsors,
	BandName
}
