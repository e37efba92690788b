using UnityEngine;

public static partial class Scenes
{
	static void BuildAnalysis()
	{
	}

	static void BuildAnalysisTutorial()
	{
	}

	static void BuildAnalysisInfoPage()
	{
	}

}
