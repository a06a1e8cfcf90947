using System;
using UnityEngine;

/// <summary>
/// Starts the game as the Unity host would and reads the player's commands, one a line.
/// </summary>
public static class Program
{
	public static void Main()
	{
		GameHost.Start();
		string line;
		while ((line = Console.ReadLine()) != null && !EngineHost.QuitRequested)
		{
			Console.WriteLine("> " + line);
			GameHost.Execute(line);
		}
		if (EngineHost.QuitRequested)
			Console.WriteLine("The game quit.");
	}
}
