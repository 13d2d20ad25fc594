/*
 * A replay camera node of the track (tagged "replayCam"). CameraClosest gives each node one and
 * links it to the nodes before and after it in name order, the last to the first.
 */
using UnityEngine;

public class ReplayCamera : MonoBehaviour
{
	public ReplayCamera PreviousCamera;
	public ReplayCamera NextCamera;
}
