/*
 * Temporary: stands for src/GameController.cs, which joins the build with the race (issue 7).
 * Menu code asks whether a race is running; outside a race there is no GameController, so
 * GetInstance answers null. Delete this file when GameController.cs compiles.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
	public GameState GameCurrentState;

	public static GameController GetInstance()
	{
		return null;
	}
}
