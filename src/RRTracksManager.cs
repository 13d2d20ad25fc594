/*
 * The tracks (used as TRACKS): their unlock order, which of them are unlocked and which one is
 * current, saved through PlayerPrefsExt. An index is a position in the unlock order: the twelve
 * career tracks, then the parking lot. A fresh career has only the first track unlocked.
 */
public class RRTracksManager
{
	private const string KEY_TRACK_UNLOCKED = "TRACK_UNLOCKED_";
	private const string KEY_CURRENT_TRACK_INDEX = "CURRENT_TRACK_INDEX";

	private static readonly eTrack[] ar_trackUnlockOrder = new eTrack[]
	{
		eTrack.japan1,
		eTrack.japan2,
		eTrack.japan3,
		eTrack.canyon1,
		eTrack.canyon2,
		eTrack.canyon3,
		eTrack.sanfrancisco1,
		eTrack.sanfrancisco2,
		eTrack.sanfrancisco3,
		eTrack.alps1,
		eTrack.alps2,
		eTrack.alps3,
		eTrack.parking
	};

	/// <summary>
	/// The career tracks, which count towards the game progress; the parking lot does not.
	/// </summary>
	public static int GetProgressTotal()
	{
		return ar_trackUnlockOrder.Length - 1;
	}

	public static eTrack GetTrackUnlockOrder(int index)
	{
		return ar_trackUnlockOrder[index];
	}

	public static int GetTrackIndex(eTrack track)
	{
		return System.Array.IndexOf(ar_trackUnlockOrder, track);
	}

	public static bool IsTrackLocked(int index)
	{
		return !PlayerPrefsExt.GetBool(KEY_TRACK_UNLOCKED + index, false);
	}

	public static void UnlockTrack(int index)
	{
		PlayerPrefsExt.SetBool(KEY_TRACK_UNLOCKED + index, true);
	}

	public static void LockTrack(int index)
	{
		PlayerPrefsExt.SetBool(KEY_TRACK_UNLOCKED + index, false);
	}

	public static int GetCurrentTrackIndex()
	{
		return PlayerPrefsExt.GetInt(KEY_CURRENT_TRACK_INDEX, 0);
	}

	public static void SetCurrentTrackIndex(int index)
	{
		PlayerPrefsExt.SetInt(KEY_CURRENT_TRACK_INDEX, index);
	}

	public static eTrack GetCurrentTrack()
	{
		return GetTrackUnlockOrder(GetCurrentTrackIndex());
	}
}
