// The start: does Unity's part for the game scripts. It registers the scenes (built in code, see
// Scenes.cs), loads the first one (or the one named as the first argument), runs frames with a fixed
// step and reads typed commands from standard input, one a line (see README.md).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string log = Environment.GetEnvironmentVariable("GAME_LOG");
		if (!string.IsNullOrEmpty(log)) Engine.Log = new StreamWriter(log, true) { AutoFlush = true };
		Runner.Start(args.Length > 0 ? args[0] : null);
		Console.WriteLine("scene: " + Application.loadedLevelName);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			Console.Write(Runner.Execute(line));
		Engine.WaitForRequests();
		return 0;
	}
}
