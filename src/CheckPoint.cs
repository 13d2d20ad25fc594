/*
 * A checkpoint of the track: a gate across the track at its position, facing along the track
 * (LevelParser turns it to the next one). The car has passed it once it is beyond the gate's plane;
 * up to it the track runs m_halfWidth to each side of the line from the checkpoint before.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
	public float m_halfWidth = 40f;

	public bool HasPassed(Vector3 position)
	{
		return Vector3.Dot(position - transform.position, transform.forward) >= 0f;
	}
}
