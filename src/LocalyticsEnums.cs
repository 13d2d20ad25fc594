/*
 * The analytics events' names and their parameters' names: each is sent as its ToString().
 */

public enum eLocalyticsEventTag : int
{
	Partners = 0,
	SoundTrack
}

public enum eLocalyticsKey : int
{
	Sponsors = 0,
	BandName
}
