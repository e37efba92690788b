// Starts the game as the host does, each time in a new data folder, and runs the host's commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	/// <summary>
	/// A fresh start of the program, with a new data folder unless one is given, in the first scene, which makes the
	/// persistent managers, then in the scene named when one is.
	/// </summary>
	public static void Boot(string scene = null, string dataPath = null)
	{
		Engine.Reset();
		Engine.Log = TextWriter.Null;
		Engine.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Runner.Start(null);
		if (scene == null || scene == "Start") return;
		Engine.LoadNow(Engine.SceneIndex(scene));
		Engine.Step();
	}

	public static string Do(string command) { return Runner.Execute(command); }

	public static T Find<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<T>();
	}
}
