/*
 * The opponent of a multiplayer race, as the pairing received it: the profile table that
 * PlayerProfile.GetMMSerializedData sends (string values: name, car_index and the car's costume
 * parts), read back as the name, car index and costume the race and results use.
 */
using System.Collections;
using UnityEngine;

public class ConnectionManager
{
	/// <summary>
	/// Messages a client sends come back to it too (testing with one player).
	/// </summary>
	public static bool USE_LOOP_BACK = false;

	private static ConnectionManager s_instance = null;

	public static ConnectionManager INSTANCE
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new ConnectionManager();
			}
			return s_instance;
		}
	}

	public Hashtable m_remoteUserData = new Hashtable();

	public string RemotePlayerName
	{
		get { return m_remoteUserData["name"] as string ?? string.Empty; }
	}

	public int RemoteCarIndex
	{
		get { return GetInt("car_index"); }
	}

	public CarCostume RemoteCarCostume
	{
		get
		{
			CarCostume costume = new CarCostume();
			costume.bodyKit = GetInt("car_body_kit");
			costume.bodyColor = GetInt("car_body_color");
			costume.wheel = GetInt("car_wheel");
			costume.wheelColor = GetInt("car_wheel_color");
			costume.windowColor = GetInt("car_window_tint");
			costume.spoiler = GetInt("car_spoiler");
			return costume;
		}
	}

	private int GetInt(string key)
	{
		int value = 0;
		int.TryParse(m_remoteUserData[key] as string, out value);
		return value;
	}

	public void Log(string text)
	{
		Debug.Log("ConnectionManager: " + text);
	}
}
