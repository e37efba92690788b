// Stand-in for the Unity engine's player loop. Not Unity: it keeps the scene's objects, runs the
// MonoBehaviour life cycle (Awake, OnEnable, Start, Update, LateUpdate, coroutines, Invoke,
// Destroy at frame end), loads the scenes that the host registers, and holds the settings the
// other engine stand-ins read. The host (host/) calls AddScene, LoadNow and Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		// Settings, from environment variables with plain defaults (see README.md).
		public static string BaseUrl = Env("GAME_BASE_URL", null);
		public static string DataPath = Env("GAME_DATA_PATH", Path.Combine(Environment.CurrentDirectory, "userdata"));
		/// <summary>
		/// Reachability, screen size, orientation, memory sizes and device id are fixed for the
		/// whole run from the environment, where Unity reads them from the device.
		/// </summary>
		public static NetworkReachability Reachability = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), Env("GAME_REACHABILITY", "ReachableViaLocalAreaNetwork"));
		public static int ScreenWidth = int.Parse(Env("GAME_SCREEN", "640x1136").Split('x')[0]);
		public static int ScreenHeight = int.Parse(Env("GAME_SCREEN", "640x1136").Split('x')[1]);
		public static ScreenOrientation Orientation = (ScreenOrientation)Enum.Parse(typeof(ScreenOrientation), Env("GAME_ORIENTATION", "Portrait"));
		public static int SystemMemory = int.Parse(Env("GAME_SYSTEM_MEMORY", "2048"));
		public static int GraphicsMemory = int.Parse(Env("GAME_GRAPHICS_MEMORY", "512"));
		public static string DeviceId = Env("GAME_DEVICE_ID", "stand-in-device-0001");
		public static float FrameStep = float.Parse(Env("GAME_FRAME_STEP", "0.0333333"), System.Globalization.CultureInfo.InvariantCulture);
		public static int Seed = int.Parse(Env("GAME_SEED", Environment.TickCount.ToString()));
		public static string ResourcesPath = Env("GAME_RESOURCES", FindResources());
		public static TextWriter Log = Console.Error;
		public static readonly List<Exception> Errors = new List<Exception>();
		public static readonly List<string> Reported = new List<string>();
		public static bool QuitRequested;

		static string Env(string name, string fallback) { return Environment.GetEnvironmentVariable(name) ?? fallback; }
		static string FindResources()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return Path.Combine(d.FullName, "src", "Resources");
			return Path.Combine(Environment.CurrentDirectory, "src", "Resources");
		}

		/// <summary>Prints a line on the output (URLs opened, quit) and keeps it for a reader.</summary>
		public static void Report(string line) { Reported.Add(line); Console.Out.WriteLine(line); Console.Out.Flush(); }

		// Scenes, registered by the host by name; the build index is the order of registration.
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
		public static int SceneCount { get { return scenes.Count; } }
		internal static int loadedLevel = -1;
		internal static string loadedLevelName = "";
		static int pendingLoad = -1;
		static AsyncOperation pendingOperation;

		// Objects and scripts.
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<WWW> requests = new List<WWW>();
		static int suspended;
		static int phase;

		class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }

		/// <summary>Clears the engine as a fresh start of the program does (objects, time, prefs cache).</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToList()) DestroyNow(go);
			roots.Clear(); behaviours.Clear(); pendingAwake.Clear(); coroutines.Clear(); invocations.Clear();
			destroyQueue.Clear(); requests.Clear(); Errors.Clear(); Reported.Clear();
			loadedLevel = -1; loadedLevelName = ""; pendingLoad = -1; pendingOperation = null; suspended = 0; QuitRequested = false;
			Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Random.Reset();
		}

		/// <summary>Creates a prefab: an asset object outside the scene, never found or updated; Instantiate copies it into the scene.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			MarkAsset(go);
			return go;
		}
		static void MarkAsset(GameObject go)
		{
			roots.Remove(go);
			foreach (Transform t in go.transform.Walk())
			{
				t.gameObject.isAsset = true;
				foreach (Component c in t.gameObject.components)
					if (c is MonoBehaviour mb) { behaviours.Remove(mb); pendingAwake.Remove(mb); }
			}
		}

		internal static void Register(GameObject go) { roots.Add(go); }
		internal static void Unroot(GameObject go) { roots.Remove(go); }
		internal static void Reroot(GameObject go)
		{
			Transform p = go.transform.parentValue;
			if (p == null) { if (!go.isAsset && !go.destroyed) roots.Add(go); }
			else if (p.gameObject.isAsset && !go.isAsset) MarkAsset(go);
		}
		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			return roots.ToList().SelectMany(r => r.transform.Walk()).Select(t => t.gameObject).Where(g => !g.destroyed && !g.isAsset);
		}

		// Types by name, for GetComponent("Name") and AddComponent("Name").
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (typesByName.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try { t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x)); }
				catch (ReflectionTypeLoadException) { continue; }
				if (t != null) return typesByName[name] = t;
			}
			Debug.LogError("No component type named " + name);
			return null;
		}
		internal static bool TypeIs(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name) return true;
			return false;
		}

		// Life cycle.
		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb) || c.owner.isAsset) return;
			behaviours.Add(mb);
			if (suspended > 0) pendingAwake.Add(mb);
			else if (c.owner.activeInHierarchy) Awake(mb);
		}
		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			CallMethod(mb, "Awake", null, false);
			if (mb.enabled && !mb.destroyed && mb.owner.activeInHierarchy) CallMethod(mb, "OnEnable", null, false);
		}
		static void Suspend() { suspended++; }
		static void Resume()
		{
			if (--suspended > 0) return;
			List<MonoBehaviour> list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in list)
				if (!mb.owner.isAsset && mb.owner.activeInHierarchy) Awake(mb);
		}
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive || go.isAsset) return;
			foreach (Transform t in go.transform.Walk().ToList())
			{
				if (!t.gameObject.activeSelf) continue;
				foreach (Component c in t.gameObject.components.ToList())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (now && !mb.awoken) { if (suspended > 0) pendingAwake.Add(mb); else Awake(mb); }
					else if (mb.awoken && mb.enabled) CallMethod(mb, now ? "OnEnable" : "OnDisable", null, false);
					if (!now) StopCoroutines(mb, co => true);
				}
			}
		}

		// Methods by name (messages, life cycle, Invoke, StartCoroutine("Name")).
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			string key = type.FullName + "." + name + "/" + (arg == null ? 0 : 1);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				MethodInfo[] found = t.GetMethods(flags).Where(x => x.Name == name && x.GetParameters().Length <= 1).ToArray();
				m = found.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? found.FirstOrDefault();
			}
			return methods[key] = m;
		}
		/// <summary>Calls a method by name as Unity does for messages; an IEnumerator result runs as a coroutine.</summary>
		public static bool CallMethod(MonoBehaviour mb, string name, object arg, bool message)
		{
			if (message && !mb.owner.activeInHierarchy) return false;
			MethodInfo m = FindMethod(mb.GetType(), name, arg);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new[] { arg != null && !p.IsInstanceOfType(arg) ? Convert.ChangeType(arg, p) : arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
			}
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator e) StartCoroutine(mb, e, name);
			}
			catch (TargetInvocationException ex) { LogException(ex.InnerException); }
			return true;
		}
		internal static void LogException(Exception e)
		{
			Errors.Add(e);
			Log.WriteLine("[Exception] " + e);
		}

		// Coroutines.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { routine = routine, owner = owner, methodName = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more) { co.done = true; coroutines.Remove(co); return; }
			object current = co.routine.Current;
			co.waitingOn = current is IEnumerator nested ? StartCoroutine(co.owner, nested, null) : current;
			co.yieldedFrame = Time.frameCount;
			co.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0f;
			co.yieldedPhase = phase;
		}
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame && co.yieldedPhase < phase;
			if (endOfFrame || co.yieldedFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is Coroutine c) return c.done;
			if (w is AsyncOperation a) return a.isDone;
			if (w is WWW www) return www.isDone;
			return true;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			phase++;
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.owner.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { co.done = true; coroutines.Remove(co); }
		}

		// Invoke.
		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invocations.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (Invocation i in invocations.ToList())
			{
				if (i.owner.destroyed) { invocations.Remove(i); continue; }
				if (Time.time < i.due || !invocations.Contains(i)) continue;
				if (i.repeat > 0) i.due += i.repeat; else invocations.Remove(i);
				CallMethod(i.owner, i.method, null, false);
			}
		}

		// Instantiate: a deep copy of the object tree; serialized fields (public or [SerializeField])
		// are copied, references inside the copied tree point at the copies.
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) { Object copy = original.CloneShallow(); copy.name = original.name + "(Clone)"; return copy; }
			Suspend();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> added = new List<Component>();
			GameObject clone = CloneTree(source, null, map, added);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = position ?? source.transform.position;
			clone.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (Component c in added) ComponentAdded(c);
			Resume();
			return map[original];
		}
		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> added)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelfValue = source.activeSelfValue };
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null) { roots.Remove(go); go.transform.parentValue = parent; parent.children.Add(go.transform); }
			foreach (Component c in source.components.Skip(1))
			{
				if (c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = go;
				go.components.Add(copy);
				map[c] = copy;
				added.Add(copy);
			}
			foreach (Transform child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map, added);
			return go;
		}
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
					if (TryCopy(f.FieldType, f.GetValue(from), map, out object value)) f.SetValue(to, value);
				}
		}
		static bool TryCopy(Type type, object value, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			if (typeof(Delegate).IsAssignableFrom(type)) return false;
			if (value == null || type.IsPrimitive || type.IsEnum || value is string) return true;
			if (value is Object o) { result = map.TryGetValue(o, out Object copy) ? copy : o; return true; }
			if (type.IsArray)
			{
				if (type.GetArrayRank() != 1) return false;
				Array source = (Array)value, array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					if (TryCopy(type.GetElementType(), source.GetValue(i), map, out object item)) array.SetValue(item, i);
				result = array;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(TryCopy(type.GetGenericArguments()[0], item, map, out object copy) ? copy : null);
				result = list;
				return true;
			}
			if (type.IsValueType) return true;
			if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "System" || type.Namespace?.StartsWith("System.") == true) return false;
			object clone = Activator.CreateInstance(type, true);
			CopyFields(value, clone, map);
			result = clone;
			return true;
		}

		// Destroy: at the end of the frame (or after t seconds); DestroyNow at once.
		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (Component c in go.components.Skip(1).ToList()) DestroyComponent(c, active);
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				go.transform.parentValue?.children.Remove(go.transform);
				roots.Remove(go);
				go.transform.destroyed = true;
				go.destroyed = true;
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component comp) { DestroyComponent(comp, comp.owner.activeInHierarchy); comp.owner.components.Remove(comp); }
			else obj.destroyed = true;
		}
		static void DestroyComponent(Component c, bool active)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken && active && mb.enabled) CallMethod(mb, "OnDisable", null, false);
				if (mb.awoken) CallMethod(mb, "OnDestroy", null, false);
				behaviours.Remove(mb);
				pendingAwake.Remove(mb);
				StopCoroutines(mb, co => true);
				CancelInvoke(mb, null);
			}
			c.destroyed = true;
		}

		// Scenes.
		internal static void LoadLevel(int index, AsyncOperation operation)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Level " + index + " couldn't be loaded: it is not in the scene list."); return; }
			pendingLoad = index;
			pendingOperation = operation;
		}
		/// <summary>Loads a scene at once: the scene's objects go, except those kept by DontDestroyOnLoad, and the new scene is built.</summary>
		public static void LoadNow(int index)
		{
			pendingLoad = -1;
			foreach (GameObject go in roots.ToList()) if (!go.keepOnLoad) DestroyNow(go);
			loadedLevel = index;
			loadedLevelName = scenes[index].Key;
			Time.LevelLoaded();
			Suspend();
			try { scenes[index].Value(); }
			finally { Resume(); }
			if (pendingOperation != null) { pendingOperation.isDone = true; pendingOperation = null; }
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.awoken && !mb.destroyed && mb.owner.activeInHierarchy) CallMethod(mb, "OnLevelWasLoaded", index, false);
		}

		/// <summary>Runs one frame of FrameStep seconds.</summary>
		public static void Step()
		{
			WaitForRequests();
			// Time moves on by the fixed FrameStep each frame, not by the real time a frame took
			// as in Unity.
			Time.Advance(FrameStep);
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (Runnable(mb) && !mb.started) { mb.started = true; CallMethod(mb, "Start", null, false); }
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (Runnable(mb) && mb.started) CallMethod(mb, "Update", null, false);
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (Runnable(mb) && mb.started) CallMethod(mb, "LateUpdate", null, false);
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToList())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			if (pendingLoad >= 0) LoadNow(pendingLoad);
			Input.EndFrame();
			PlayerPrefs.Flush();
		}
		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds && !QuitRequested; t += FrameStep) Step();
		}
		static bool Runnable(MonoBehaviour mb) { return mb.awoken && !mb.destroyed && mb.enabled && mb.owner.activeInHierarchy; }

		/// <summary>Sends OnApplicationPause or OnApplicationQuit to every running script, as the device does.</summary>
		public static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToList()) if (Runnable(mb)) CallMethod(mb, message, arg, false);
			PlayerPrefs.Flush();
		}

		/// <summary>Waits for the WWW requests in flight (each frame does, and the host at its end).</summary>
		public static void WaitForRequests()
		{
			foreach (WWW www in requests.ToList())
			{
				www.Wait();
				requests.Remove(www);
			}
		}
	}
}
