// Stand-in for the PreviewLabs Prefs library: string prefs kept as JSON in prefs.txt under Application.persistentDataPath,
// written on every SetString.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PreviewLabs
{
	public static class Prefs
	{
		static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "prefs.txt"); } }

		static Dictionary<string, string> Load()
		{
			if (!File.Exists(FilePath)) return new Dictionary<string, string>();
			return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Load().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Dictionary<string, string> prefs = Load();
			prefs[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}
	}
}
