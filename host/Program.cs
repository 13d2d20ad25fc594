/*
 * The start: plays the engine's part. Registers the scene table, loads the intro scene, then runs
 * frames as the commands on standard input ask, until input ends or `quit`; then quits as the
 * engine does (saving the PlayerPrefs).
 */
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		SceneTable.Register();
		EngineHost.LoadScene(SceneTable.INTRO);
		Commands.Run(Console.In, Console.Out);
		Application.Quit();
	}
}
