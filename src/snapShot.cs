/*
 * One moment of a car, as the recorder keeps it for the replay (and the AI's recordings, as
 * ReplayXML): the game time since the recording began, the pose and velocity, the driver's pedal
 * and steering, the figures the HUD showed and the score so far. Plain fields, for the XML
 * serializer; SerializedJSON gives the same as the table sent to a remote player, which
 * DeserializedJSON reads back.
 */
using System;
using System.Collections;
using System.Linq;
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

	public Vector3 pos()
	{
		return position;
	}

	public Quaternion rot()
	{
		return rotation;
	}

	/// <summary>
	/// Reads back the JSON text of the table SerializedJSON gives.
	/// </summary>
	public void DeserializedJSON(string json)
	{
		Hashtable table = json.hashtableFromJson();
		float[] p = Floats(table["p"]);
		float[] r = Floats(table["r"]);
		float[] v = Floats(table["v"]);
		time = Convert.ToSingle(table["t"]);
		position = new Vector3(p[0], p[1], p[2]);
		rotation = new Quaternion(r[0], r[1], r[2], r[3]);
		velocity = new Vector3(v[0], v[1], v[2]);
		motorSpeed = Convert.ToSingle(table["m"]);
		steer = Convert.ToSingle(table["st"]);
		speed = Convert.ToSingle(table["sp"]);
		angle = Convert.ToSingle(table["a"]);
		score = Convert.ToInt64(table["s"]);
	}

	private static float[] Floats(object list)
	{
		return ((ArrayList)list).ToArray().Select(Convert.ToSingle).ToArray();
	}
}
