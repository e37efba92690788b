using UnityEngine;

public static partial class Scenes
{
	static void BuildStart()
	{
		Persistent();
	}

	static void BuildStory()
	{
	}

}
