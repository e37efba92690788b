using UnityEngine;

public static partial class Scenes
{
	/// <summary>The loading scene: GlobalLoad spinning its quad, then loading GameManager.nextLevelToLoad.</summary>
	static void BuildLoading()
	{
		Add<GlobalLoad>("GlobalLoad").go_loadingQuad = Obj("LoadingQuad");
	}

	/// <summary>
	/// The persistent object of the first scene: GameManager, KISSmetricsClient, ZooManager and the quality
	/// profiler. Built once: it lives across scene loads (a copy would destroy itself).
	/// </summary>
	public static void Persistent()
	{
		if (GameManager.instance) return;
		GameObject go = Obj("GameManager");
		go.AddComponent<RunTimeProfiler>();
		go.AddComponent<GameManager>();
		go.AddComponent<KISSmetricsClient>();
		go.AddComponent<ZooManager>();
	}

}
