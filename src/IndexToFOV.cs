/*
 * On the showroom's 3D camera: gives the camera the field of view set for the index of the car shown,
 * so that each car fills the frame. The views are set per index on the scene's camera; an index
 * without one leaves the camera as it is.
 */
using UnityEngine;

public class IndexToFOV : MonoBehaviour
{
	public float[] FieldOfViews = new float[0];
	public int CurrentIndex = 0;

	void Update()
	{
		if (CurrentIndex >= 0 && CurrentIndex < FieldOfViews.Length)
		{
			GetComponent<Camera>().fieldOfView = FieldOfViews[CurrentIndex];
		}
	}
}
