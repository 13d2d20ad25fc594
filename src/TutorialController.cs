/*
 * Runs the tutorial race. For now only the scene the tutorial was started from, where it returns;
 * the tutorial itself joins with the race.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	public static string LOADED_FROM = string.Empty;
}
