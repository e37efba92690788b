using UnityEngine;

public static partial class Scenes
{
	static void BuildLoading()
	{
	}

	public static void Persistent()
	{
	}

}
