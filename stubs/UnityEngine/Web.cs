// Stand-in for the Unity engine's WWW, WWWForm and textures. Not Unity: WWW makes a real HTTP
// request; with the GAME_BASE_URL setting every request goes to that base address on this machine,
// keeping its path and query. The engine waits for requests in flight before it runs the next frame,
// so simulated time never runs ahead of a request. Textures keep their bytes (no image codec).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// WWW sends its HTTP request when it is constructed, rerouted to Engine.BaseUrl when that is
	/// set, and adds itself to Engine.requests. isDone turns true only when Wait blocks until the
	/// request ends.
	/// </summary>
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly System.Threading.Tasks.Task task;
		Texture2D loadedTexture;

		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public Texture2D texture
		{
			get
			{
				if (loadedTexture == null) { loadedTexture = new Texture2D(1, 1); loadedTexture.LoadImage(bytes ?? new byte[0]); }
				return loadedTexture;
			}
		}

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			responseHeaders = new Dictionary<string, string>();
			HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Route(url));
			if (form != null) request.Content = new ByteArrayContent(form.data) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
			task = Send(request);
			Engine.requests.Add(this);
		}

		static string Route(string url)
		{
			if (string.IsNullOrEmpty(Engine.BaseUrl)) return url;
			return Engine.BaseUrl.TrimEnd('/') + new Uri(url).PathAndQuery;
		}

		async System.Threading.Tasks.Task Send(HttpRequestMessage request)
		{
			try
			{
				if (Engine.Reachability == NetworkReachability.NotReachable) throw new HttpRequestException("Could not resolve host: no network");
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					bytes = await response.Content.ReadAsByteArrayAsync();
					responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e is System.Threading.Tasks.TaskCanceledException ? "Request timed out" : e.Message; }
		}

		internal void Wait()
		{
			task.Wait();
			isDone = true;
		}

		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}


	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		byte[] data = new byte[0];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Keeps the bytes and returns true without decoding them, so width and height stay as
		/// given, unlike Unity, which resizes the texture to the image.
		/// </summary>
		public bool LoadImage(byte[] data) { this.data = data ?? new byte[0]; return true; }
		public byte[] EncodeToPNG() { return data; }
		public byte[] EncodeToJPG() { return data; }
	}
}
