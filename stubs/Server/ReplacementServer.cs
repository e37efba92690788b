// Replacement for the game's web services, not the real ones: the citizen-science project API (paths
// under /projects/hard_cell), the static asset host (/data/...) and the analytics endpoint (/e, /s, /a),
// on one HttpListener at 127.0.0.1. It serves the files of its data folder, keeps users,
// classifications and analytics events (in memory, and as lines in its state folder so a restart keeps
// them) and computes every count and answer histogram from the classifications it holds, the seed
// classifications of its data folder included.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public class ReplacementServer
{
	public static int Main(string[] args)
	{
		if (args.Length < 1 || !int.TryParse(args[0], out int port))
		{
			Console.Error.WriteLine("usage: Server PORT [DATA_FOLDER] [STATE_FOLDER]");
			return 2;
		}
		ReplacementServer server = Start(port, args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : null);
		Console.WriteLine("listening on " + server.BaseUrl + ", data " + server.data + ", state " + server.state);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	/// <summary>The data folder that ships with the server, copied next to its assembly.</summary>
	public static string DefaultData { get { return Path.Combine(AppContext.BaseDirectory, "ServerData"); } }

	readonly HttpListener listener = new HttpListener();
	readonly string data, state;
	readonly JsonArray groups;
	readonly Dictionary<string, JsonObject> users = new Dictionary<string, JsonObject>();
	readonly Dictionary<string, int> nextSubject = new Dictionary<string, int>();
	readonly List<JsonObject> classifications = new List<JsonObject>();
	readonly List<JsonObject> events = new List<JsonObject>();

	public string BaseUrl { get; private set; }

	ReplacementServer(int port, string data, string state)
	{
		this.data = string.IsNullOrEmpty(data) ? DefaultData : data;
		this.state = string.IsNullOrEmpty(state) ? Path.Combine(AppContext.BaseDirectory, "state") : state;
		Directory.CreateDirectory(this.state);
		groups = (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(this.data, "groups.json")));
		foreach (JsonNode c in (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(this.data, "classifications.json")))) classifications.Add((JsonObject)c);
		foreach (JsonObject c in Lines("classifications.jsonl")) classifications.Add(c);
		foreach (JsonObject u in Lines("users.jsonl")) users[(string)u["name"]] = u;
		events.AddRange(Lines("events.jsonl"));
		BaseUrl = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(BaseUrl + "/");
	}

	/// <summary>Starts listening on 127.0.0.1:port; data null or empty means the shipped data folder, state
	/// null the folder "state" next to the server's assembly.</summary>
	public static ReplacementServer Start(int port, string data, string state)
	{
		ReplacementServer server = new ReplacementServer(port, data, state);
		server.listener.Start();
		new Thread(server.Serve) { IsBackground = true }.Start();
		return server;
	}

	public void Stop() { listener.Close(); }

	/// <summary>The classifications held (seeds first), as stored.</summary>
	public List<JsonObject> Classifications { get { lock (this) return classifications.ToList(); } }

	/// <summary>The analytics events received: action ("e", "s" or "a") and the query's fields.</summary>
	public List<JsonObject> Events { get { lock (this) return events.ToList(); } }

	IEnumerable<JsonObject> Lines(string file)
	{
		string path = Path.Combine(state, file);
		return File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Length > 0).Select(l => (JsonObject)JsonNode.Parse(l)).ToList() : new List<JsonObject>();
	}

	void Keep(string file, List<JsonObject> list, JsonObject item)
	{
		list.Add(item);
		File.AppendAllText(Path.Combine(state, file), item.ToJsonString() + "\n");
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			int status;
			byte[] body;
			try { lock (this) status = Handle(context.Request, out body); }
			catch (Exception e) { status = 500; body = Encoding.UTF8.GetBytes(e.Message); }
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception) { }	// the client went away, or the server was stopped meanwhile
		}
	}

	int Handle(HttpListenerRequest request, out byte[] body)
	{
		string path = request.Url.AbsolutePath;
		NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
		NameValueCollection form = HttpUtility.ParseQueryString(request.HasEntityBody ? new StreamReader(request.InputStream).ReadToEnd() : "");
		string[] parts = path.Trim('/').Split('/');
		JsonNode answer = null;
		int status = 200;
		if (path == "/e" || path == "/s" || path == "/a")
		{
			JsonObject e = new JsonObject { ["action"] = path.Substring(1) };
			foreach (string key in query.AllKeys) e[key] = query[key];
			Console.WriteLine("analytics " + e.ToJsonString());
			Keep("events.jsonl", events, e);
			body = new byte[0];
			return 200;
		}
		if (parts[0] == "data" && !parts.Contains(".."))
		{
			string file = Path.Combine(data, Path.Combine(parts.Skip(1).ToArray()));
			if (!File.Exists(file)) { body = Encoding.UTF8.GetBytes("not found"); return 404; }
			if (parts.Length != 4 || parts[2] != "control") { body = File.ReadAllBytes(file); return 200; }
			// A control slide file lists subjects; their counts come from the classifications held.
			answer = new JsonArray(((JsonArray)JsonNode.Parse(File.ReadAllText(file))).Select(s => (JsonNode)Subject((JsonObject)s, request.Url.Authority)).ToArray());
		}
		else if (parts.Length >= 2 && parts[0] == "projects" && parts[1] == "hard_cell")
			status = Api(request.HttpMethod, parts.Skip(2).ToArray(), query, form, request.Url.Authority, out answer);
		else
			status = 404;
		body = Encoding.UTF8.GetBytes(answer == null ? "{\"error\":\"not found\"}" : answer.ToJsonString());
		return status;
	}

	int Api(string method, string[] p, NameValueCollection query, NameValueCollection form, string host, out JsonNode answer)
	{
		answer = null;
		// The route: the method and the path with the ids of groups, subjects and workflows as "*".
		string route = method + " " + string.Join("/", p.Select((s, i) => i == 1 ? "*" : s));
		switch (route)
		{
			case "POST signup":
			{
				string name = form["username"];
				if (string.IsNullOrEmpty(name) || users.ContainsKey(name))
				{
					answer = new JsonObject { ["success"] = false, ["message"] = "Username is taken" };
					return 200;
				}
				JsonObject user = new JsonObject { ["name"] = name, ["password"] = form["password"], ["email"] = form["email"], ["api_key"] = Guid.NewGuid().ToString("N") };
				users[name] = user;
				File.AppendAllText(Path.Combine(state, "users.jsonl"), user.ToJsonString() + "\n");
				answer = new JsonObject { ["success"] = true, ["name"] = name, ["api_key"] = (string)user["api_key"] };
				return 201;
			}
			case "GET login":
			{
				JsonObject user;
				if (query["username"] == null || !users.TryGetValue(query["username"], out user) || (string)user["password"] != query["password"])
				{
					answer = new JsonObject { ["success"] = false, ["message"] = "Wrong username or password" };
					return 401;
				}
				answer = new JsonObject { ["success"] = true, ["name"] = (string)user["name"], ["api_key"] = (string)user["api_key"] };
				return 200;
			}
			case "POST logout":
				answer = new JsonObject { ["success"] = true };
				return 200;
			case "GET ":
				answer = new JsonObject { ["id"] = "hard_cell", ["classification_count"] = classifications.Count };
				return 200;
			case "GET groups":
				answer = new JsonArray(groups.Select(g => (JsonNode)new JsonObject
				{
					["id"] = (string)g["id"], ["name"] = (string)g["name"], ["state"] = (string)g["state"],
					["stats"] = new JsonObject { ["active"] = ((JsonArray)g["subjects"]).Count }
				}).ToArray());
				return 200;
			case "GET groups/*/subjects":
			{
				// Subjects are handed out in turn: each request starts at the next one.
				JsonNode g = groups.FirstOrDefault(x => (string)x["id"] == p[1]);
				if (g == null) return 404;
				JsonArray subjects = (JsonArray)g["subjects"];
				int limit = Math.Min(int.TryParse(query["limit"], out int n) && n > 0 ? n : 1, subjects.Count);
				int first = nextSubject.TryGetValue(p[1], out int f) ? f : 0;
				nextSubject[p[1]] = (first + 1) % Math.Max(1, subjects.Count);
				answer = new JsonArray(Enumerable.Range(0, limit).Select(i => (JsonNode)Subject((JsonObject)subjects[(first + i) % subjects.Count], host)).ToArray());
				return 200;
			}
			case "GET subjects/*":
			{
				JsonNode s = groups.SelectMany(g => (JsonArray)g["subjects"]).FirstOrDefault(x => (string)x["zooniverse_id"] == p[1] || (string)x["id"] == p[1]);
				if (s == null) return 404;
				answer = Subject((JsonObject)s, host);
				return 200;
			}
			case "POST workflows/*/classifications":
			{
				string subject = form["classification[subject_ids][]"];
				if (string.IsNullOrEmpty(subject))
				{
					answer = new JsonObject { ["success"] = false, ["message"] = "No subject" };
					return 422;
				}
				JsonObject annotations = new JsonObject();
				foreach (string key in form.AllKeys.Where(k => k != null && k.StartsWith("classification[annotations]")))
					annotations[key.Substring(key.LastIndexOf('[') + 1).TrimEnd(']')] = form[key];
				JsonObject c = new JsonObject { ["subject_ids"] = new JsonArray(subject), ["workflow_id"] = p[1], ["annotations"] = annotations };
				Console.WriteLine("classification " + c.ToJsonString());
				Keep("classifications.jsonl", classifications, c);
				answer = new JsonObject { ["success"] = true };
				return 201;
			}
		}
		return 404;
	}

	/// <summary>A subject as the API answers it: its record, its slide image on this server, and the
	/// classification count and answer histogram ("a-Q_A": how many answered A to question Q, 0 for
	/// none) of the classifications held for it.</summary>
	JsonObject Subject(JsonObject record, string host)
	{
		string id = (string)record["id"];
		JsonObject counts = new JsonObject();
		int count = 0;
		foreach (JsonObject c in classifications.Where(c => ((JsonArray)c["subject_ids"]).Any(s => (string)s == id)))
		{
			count++;
			foreach (KeyValuePair<string, JsonNode> a in (JsonObject)c["annotations"])
			{
				string key = a.Key + "_" + (string)a.Value;
				counts[key] = (counts[key] == null ? 0 : (int)counts[key]) + 1;
			}
		}
		JsonObject subject = (JsonObject)record.DeepClone();
		subject["location"] = new JsonObject { ["standard"] = "http://" + host + "/data/slides/" + id + ".png" };
		subject["classification_count"] = count;
		subject["metadata"] = new JsonObject { ["answer_counts"] = counts };
		return subject;
	}
}
