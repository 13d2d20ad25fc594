/*
 * The low-quality variant of a track, for slow devices: the track's environment (rootenv) drawn
 * with the track's low-resolution texture.
 */
using UnityEngine;

public class TRACKS_QUALITY
{
	public static void ApplyTrackQuality(eDeviceClassDMO deviceClass, ref GameObject rootEnvironment, int trackIndex)
	{
		Texture texture = Resources.Load("Textures/Tracks/track" + (trackIndex + 1) + "_low", typeof(Texture)) as Texture;
		foreach (Renderer r in rootEnvironment.GetComponentsInChildren<Renderer>())
		{
			r.material.mainTexture = texture;
		}
	}
}
