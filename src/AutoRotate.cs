/*
 * Turns its object about its own x axis by m_rotationSpeed full turns each frame (the wheels of the
 * main menu's car).
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
	public float m_rotationSpeed;

	void Update()
	{
		transform.Rotate(m_rotationSpeed * 360f, 0f, 0f);
	}
}
