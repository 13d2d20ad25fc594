/*
 * Reads the track scene's named objects into GameController: the start positions
 * ("startposition_1", "startposition_2"), and the numbered ones, from 01 up to the first number
 * missing: checkpoints ("checkpoint_NN", which become CheckPoints facing the next one), spawn points,
 * intro points, lap points and dynamic objects (which get a TransformResetter to put them back for
 * the replay); the replay points are the nodes tagged "replayCam".
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelParser : MonoBehaviour
{
	public const string START_POSITION_NAME = "startposition_{0}";
	public const string CHECKPOINT_NAME = "checkpoint_{0:D2}";
	public const string SPAWNPOINT_NAME = "spawnpoint_{0:D2}";
	public const string INTROPOINT_NAME = "intropoint_{0:D2}";
	public const string LAPPOINT_NAME = "lappoint_{0:D2}";
	public const string DYNAMIC_OBJECT_NAME = "dynamic_{0:D2}";
	public const string REPLAY_CAMERA_TAG = "replayCam";

	public void setupLevel()
	{
		GameController gc = GameController.GetInstance();
		gc.StartPosition1 = GameObject.Find(string.Format(START_POSITION_NAME, 1));
		gc.StartPosition2 = GameObject.Find(string.Format(START_POSITION_NAME, 2));

		foreach (GameObject go in FindNumbered(SPAWNPOINT_NAME))
		{
			gc.AddSpawnPoint(go);
		}
		foreach (GameObject go in FindNumbered(INTROPOINT_NAME))
		{
			gc.AddIntroPoint(go);
		}
		foreach (GameObject go in FindNumbered(LAPPOINT_NAME))
		{
			gc.AddLapPoint(go);
		}
		foreach (GameObject go in FindNumbered(DYNAMIC_OBJECT_NAME))
		{
			go.AddComponent<TransformResetter>();
			gc.AddDynamicObject(go);
		}
		foreach (GameObject go in GameObject.FindGameObjectsWithTag(REPLAY_CAMERA_TAG))
		{
			gc.AddReplayPoint(go);
		}
	}

	public void setupCheckpoints()
	{
		GameController gc = GameController.GetInstance();
		List<GameObject> gates = FindNumbered(CHECKPOINT_NAME);
		Vector3 previous = gc.StartPosition1.transform.position;
		for (int i = 0; i < gates.Count; i++)
		{
			Vector3 next = i + 1 < gates.Count ? gates[i + 1].transform.position : 2f * gates[i].transform.position - previous;
			gates[i].transform.LookAt(new Vector3(next.x, gates[i].transform.position.y, next.z));
			previous = gates[i].transform.position;
			gc.AddCheckPoint(gates[i].AddComponent<CheckPoint>());
		}
	}

	private static List<GameObject> FindNumbered(string format)
	{
		List<GameObject> found = new List<GameObject>();
		for (GameObject go = GameObject.Find(string.Format(format, 1)); go != null; go = GameObject.Find(string.Format(format, found.Count + 1)))
		{
			found.Add(go);
		}
		return found;
	}
}
