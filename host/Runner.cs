// The host's frame loop and commands: press, click, key, wait, show, quit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Runner
{
	/// <summary>Registers the scenes, loads the named one (default: the first) and runs its first frame.</summary>
	public static void Start(string firstScene)
	{
		if (Engine.SceneCount == 0) Scenes.Register();
		Engine.LoadNow(firstScene == null ? 0 : Engine.SceneIndex(firstScene));
		Engine.Step();
	}

	/// <summary>Runs one command line and returns what it prints.</summary>
	public static string Execute(string line)
	{
		List<string> words = Split(line);
		if (words.Count == 0) return "";
		string arg(int i) { return i < words.Count ? words[i] : null; }
		switch (words[0])
		{
			case "press":
			{
				GameObject go = GameObject.Find(arg(1) ?? "");
				if (go == null) return "no object " + arg(1) + "\n";
				dfControl control = go.GetComponent<dfControl>();
				// A hidden or non-interactive control refuses the press, as it would refuse a tap.
				// Objects without a dfControl are always pressed.
				if (control != null && !(control.IsVisible && control.IsInteractive)) return arg(1) + " is hidden or turned off\n";
				string value = arg(3);
				// A numeric argument is sent as an int so methods such as RecordAnswer get a
				// number. Any other text goes as a string, and a missing one as null.
				// DontRequireReceiver makes an unknown method name do nothing instead of raising
				// an error.
				go.SendMessage(arg(2), value == null ? null : int.TryParse(value, out int n) ? n : (object)value, SendMessageOptions.DontRequireReceiver);
				Engine.Step();
				return "";
			}
			case "click":
			{
				GameObject go = GameObject.Find(arg(1) ?? "");
				if (go == null) return "no object " + arg(1) + "\n";
				// Every component gets OnMouseDown before any component gets OnMouseUp, as a real
				// press followed by a release would.
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Engine.CallMethod(mb, "OnMouseDown", null, true);
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Engine.CallMethod(mb, "OnMouseUp", null, true);
				Engine.Step();
				return "";
			}
			case "key":
				if (!Enum.TryParse(arg(1), true, out KeyCode key)) return "no key " + arg(1) + "\n";
				Input.PressKey(key);
				Engine.Step();
				Engine.Step();
				return "";
			case "wait":
				Engine.Run(float.Parse(arg(1) ?? "1", System.Globalization.CultureInfo.InvariantCulture));
				return "";
			case "show":
				return Show();
			case "quit":
				Application.Quit();
				return "";
		}
		return "unknown command " + words[0] + "\n";
	}

	/// <summary>The screen: the scene's name and every visible DFGUI control under "UI Root" with its text.</summary>
	public static string Show()
	{
		StringBuilder b = new StringBuilder("scene: " + Application.loadedLevelName + "\n");
		GameObject root = GameObject.Find("UI Root");
		if (root == null) return b.ToString();
		// GetComponentsInChildren skips inactive objects, so panels switched off with SetActive
		// are never listed.
		foreach (dfControl c in root.GetComponentsInChildren<dfControl>())
		{
			if (!c.IsVisible) continue;
			string path = c.name;
			// The path is relative to the root and leaves the root out, e.g. "Thanks Panel/Label".
			for (Transform t = c.transform.parent; t != null && t != root.transform; t = t.parent) path = t.name + "/" + path;
			PropertyInfo text = c.GetType().GetProperty("Text");
			b.Append("  " + path + " [" + c.GetType().Name + "]" + (text == null ? "" : " \"" + text.GetValue(c) + "\"") + "\n");
		}
		return b.ToString();
	}

	static List<string> Split(string line)
	{
		List<string> words = new List<string>();
		StringBuilder word = null;
		bool quoted = false;
		// The appended space flushes the last word.
		foreach (char ch in line.Trim() + " ")
		{
			// Opening a word at the quote means "" yields an empty word.
			if (ch == '"') { quoted = !quoted; word = word ?? new StringBuilder(); }
			else if (char.IsWhiteSpace(ch) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
			else (word = word ?? new StringBuilder()).Append(ch);
		}
		return words;
	}
}
