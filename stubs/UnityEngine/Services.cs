// Stand-in for the Unity engine's static services (Time, Debug, Application, Screen, SystemInfo,
// Input, PlayerPrefs, Resources, Physics) and yield instructions. Not Unity: values come from the
// settings in Engine, time from the host's fixed frame step, input from the host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Time moves by a fixed step scaled by timeScale each time Engine calls Advance. Keys pressed
	/// by the host pass through the down, held and up sets at each EndFrame. PlayerPrefs reads a
	/// tab-separated file on first use and writes it back from Save, or from Flush only when a
	/// value was set.
	/// </summary>
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { Android }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Menu, LeftShift, RightShift, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		static float levelLoadTime;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
			unscaledTime += step;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void Reset() { deltaTime = time = unscaledTime = levelLoadTime = 0; frameCount = 0; timeScale = 1f; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log.WriteLine(message); }
		public static void LogError(object message) { Engine.Log.WriteLine("[Error] " + message); }
	}

	public static class Application
	{
		public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
		/// <summary>
		/// Always Android here, unlike Unity, which reports the platform the game runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static void LoadLevel(string name) { LoadLevel(IndexOf(name)); }
		public static void LoadLevel(int index) { Engine.LoadLevel(index, null); }
		public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(IndexOf(name)); }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadLevel(index, op);
			return op;
		}
		static int IndexOf(string name)
		{
			int index = Engine.SceneIndex(name);
			if (index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return index;
		}
		/// <summary>
		/// Only reports the address through Engine, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Report("[OpenURL] " + url); }
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit", null);
			Engine.QuitRequested = true;
			Engine.Report("[Quit]");
		}
	}

	public static class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
		public static ScreenOrientation orientation { get { return Engine.Orientation; } }
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { return Engine.SystemMemory; } }
		public static int graphicsMemorySize { get { return Engine.GraphicsMemory; } }
		public static string deviceUniqueIdentifier { get { return Engine.DeviceId; } }
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Keys fed by the host: a pressed key is down for one frame, then up for one frame. There are no touches: taps reach the tapped object's OnMouseDown/OnMouseUp.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		/// <summary>Presses a key in the next frame and releases it in the frame after.</summary>
		public static void PressKey(KeyCode key) { down.Add(key); held.Add(key); }
		internal static void EndFrame()
		{
			up.Clear();
			foreach (KeyCode k in held.Where(k => down.Contains(k))) up.Add(k);
			foreach (KeyCode k in up) held.Remove(k);
			down.Clear();
		}
		internal static void Reset() { down.Clear(); held.Clear(); up.Clear(); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		/// <summary>
		/// An unknown key name gives KeyCode.None, so GetKeyUp answers false, unlike Unity, which
		/// throws ArgumentException.
		/// </summary>
		static KeyCode Parse(string name) { return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None; }
		/// <summary>
		/// Always 0 in this stub, unlike Unity on a touch device, which counts the fingers touching
		/// the screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static void ResetInputAxes() { down.Clear(); held.Clear(); up.Clear(); }
	}

	/// <summary>PlayerPrefs kept in a file (PlayerPrefs.txt) under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static bool dirty;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), text = Unescape(p[2]);
						values[key] = p[0] == "i" ? int.Parse(text) : (object)text;
					}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		/// <summary>Forgets the values held in memory; they are read again from the file.</summary>
		internal static void Reload() { values = null; dirty = false; }
		internal static void Flush() { if (dirty) Save(); }
		public static void Save()
		{
			dirty = false;
			File.WriteAllLines(FilePath, Values.Select(kv =>
				(kv.Value is int ? "i" : "s") + "\t" + Escape(kv.Key) + "\t" + Escape(kv.Value.ToString())));
		}
		static void Set(string key, object value) { Values[key] = value; dirty = true; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>Resources.Load reads src/Resources: a text file gives a TextAsset; a path with no file a blank placeholder.</summary>
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Engine.ResourcesPath, path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			if (type == typeof(TextAsset)) return null;
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(1, 1) { name = Path.GetFileName(path) };
			return Engine.Prefab(Path.GetFileName(path));
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public static class Physics
	{
		/// <summary>
		/// Never hits anything here, unlike Unity, which tests the ray against the scene's
		/// colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
	}
}
