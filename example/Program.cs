using System;
using UnityEngine;

/// <summary>
/// Starts the game as the Unity host would and reads the player's commands, one a line.
/// When the game quits or the input ends, the scripts get OnApplicationQuit and the PlayerPrefs are written.
/// </summary>
public static class Program
{
	public static void Main()
	{
		GameHost.Start();
		string line;
		// Stops at end of input or once a command asks to quit; ApplicationQuit runs either way.
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			GameHost.Execute(line);
		}
		if (EngineHost.QuitRequested)
			Console.WriteLine("The game quit.");
		EngineHost.ApplicationQuit();
	}
}
