// The scenes, built in code as Unity would load them from the scene files: for each scene only the
// objects the scripts find by name or read through inspector fields, with blank placeholders for art
// and sound. The build index of a scene is its place in Register.
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.AddScene("Start", BuildStart);
		Engine.AddScene("Reversi-NewUI", BuildReversi);
		Engine.AddScene("Loading", BuildLoading);
		Engine.AddScene("Story", BuildStory);
		Engine.AddScene("World", BuildWorld);
		Engine.AddScene("Analysis", BuildAnalysis);
		Engine.AddScene("Analysis_Tutorial", BuildAnalysisTutorial);
		Engine.AddScene("AnalysisInfoPage", BuildAnalysisInfoPage);
	}

	/// <summary>A scene object, under parent when one is given.</summary>
	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>A new object holding a T.</summary>
	public static T Add<T>(string name, GameObject parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>A prefab: outside the scene until Instantiate copies it in.</summary>
	public static GameObject Prefab(string name)
	{
		return Engine.Prefab(name);
	}

	/// <summary>"UI Root", the DFGUI manager every control sits under.</summary>
	public static GameObject UiRoot()
	{
		GameObject root = Obj("UI Root");
		root.AddComponent<dfGUIManager>();
		return root;
	}

	/// <summary>A DFGUI control named name under parent, with a text where it has one, shown or hidden.</summary>
	public static T Control<T>(string name, GameObject parent, string text = null, bool visible = true) where T : dfControl
	{
		T c = Add<T>(name, parent);
		if (text != null) c.GetType().GetProperty("Text").SetValue(c, text);
		if (!visible) c.Hide();
		return c;
	}

	/// <summary>An audio source with a blank clip.</summary>
	public static AudioSource Audio(GameObject go)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip();
		return source;
	}

	/// <summary>A music source as the editor sets it: volume 0 and playing from the scene's start, so the scripts fade it in.</summary>
	public static AudioSource Music(GameObject go)
	{
		AudioSource source = Audio(go);
		source.volume = 0f;
		source.Play();
		return source;
	}
}
