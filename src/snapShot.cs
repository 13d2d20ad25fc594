/*
 * One moment of a car, as the recorder keeps it for the replay (and the AI's recordings, as
 * ReplayXML): the game time since the recording began, the pose and velocity, the driver's pedal
 * and steering, the figures the HUD showed and the score so far. Plain fields, for the XML
 * serializer; SerializedJSON gives the same as the table sent to a remote player.
 */
using System.Collections;
using UnityEngine;

public class snapShot
{
	public float time;
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 velocity;
	public float motorSpeed;
	public float steer;
	public float speed;
	public float angle;
	public long score;

	public Hashtable SerializedJSON()
	{
		Hashtable table = new Hashtable();
		table["t"] = time;
		table["p"] = new ArrayList { position.x, position.y, position.z };
		table["r"] = new ArrayList { rotation.x, rotation.y, rotation.z, rotation.w };
		table["v"] = new ArrayList { velocity.x, velocity.y, velocity.z };
		table["m"] = motorSpeed;
		table["st"] = steer;
		table["sp"] = speed;
		table["a"] = angle;
		table["s"] = score;
		return table;
	}
}
