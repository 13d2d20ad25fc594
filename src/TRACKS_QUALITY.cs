/*
 * The low-quality variant of a track, for slow devices: the track's environment (rootenv) drawn
 * with the track's low-resolution texture.
 */
using UnityEngine;

public class TRACKS_QUALITY
{
	public static void ApplyTrackQuality(eDeviceClassDMO deviceClass, ref GameObject rootEnvironment, int trackIndex)
	{
		Texture texture = LowTexture(trackIndex);
		foreach (Renderer r in rootEnvironment.GetComponentsInChildren<Renderer>())
		{
			r.material.mainTexture = texture;
		}
	}

	// Logs each track whose low-resolution texture is missing.
	public static void ValidateTextureExistance()
	{
		for (int i = 0; i < (int)eTrack.MAX; i++)
		{
			if (LowTexture(i) == null)
			{
				Debug.LogError("Missing low-resolution texture for track " + (i + 1));
			}
		}
	}

	static Texture LowTexture(int trackIndex)
	{
		return Resources.Load("Textures/Tracks/track" + (trackIndex + 1) + "_low", typeof(Texture)) as Texture;
	}
}
