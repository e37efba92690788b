using UnityEngine;

public static partial class Scenes
{
	static void BuildStart()
	{
	}

	static void BuildStory()
	{
	}

}
