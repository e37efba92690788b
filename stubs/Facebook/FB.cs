// Stand-in for the Facebook Unity SDK's FB class: sign-in is not rebuilt, FB holds a plain local session.
// Login grants the asked permissions, "/me/permissions" reads or revokes them, a feed post is recorded and printed.
// Callbacks are called at once.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;

public static class FB
{
	public class FeedPost
	{
		public string Id, Link, LinkName, LinkCaption, LinkDescription;
	}

	// Every feed post made, for tests to read.
	public static readonly List<FeedPost> Posts = new List<FeedPost>();

	const string LocalUserId = "10000000001";
	const string LocalFirstName = "Player";
	static readonly List<string> permissions = new List<string>();

	public static bool IsLoggedIn { get; private set; }

	public static string UserId { get { return IsLoggedIn ? LocalUserId : ""; } }

	public static void Init(Action onInitComplete, Action<bool> onHideUnity)
	{
		if (onInitComplete != null) onInitComplete();
	}

	// scope: the comma-separated permissions asked for; all are granted.
	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = true;
		foreach (string p in (scope ?? "").Split(','))
			if (p.Trim().Length > 0 && !permissions.Contains(p.Trim())) permissions.Add(p.Trim());
		if (callback != null) callback(new FBResult("{\"user_id\":\"" + LocalUserId + "\"}"));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		permissions.Clear();
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		FBResult result;
		if (!IsLoggedIn)
			result = new FBResult("", "not logged in");
		else if (query == "/me/permissions" && method == HttpMethod.GET)
			result = new FBResult("{\"data\":[" + string.Join(",", permissions.Select(p => "{\"permission\":\"" + p + "\",\"status\":\"granted\"}")) + "]}");
		else if (query == "/me/permissions" && method == HttpMethod.DELETE)
		{
			permissions.Clear();
			result = new FBResult("{\"success\":true}");
		}
		else if (query == "/me?fields=id,first_name" && method == HttpMethod.GET)
			result = new FBResult("{\"id\":\"" + LocalUserId + "\",\"first_name\":\"" + LocalFirstName + "\"}");
		else
			result = new FBResult("", "unsupported request: " + method + " " + query);
		if (callback != null) callback(result);
	}

	public static void Feed(string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", FacebookDelegate callback = null)
	{
		FeedPost post = new FeedPost { Id = LocalUserId + "_" + (Posts.Count + 1), Link = link, LinkName = linkName, LinkCaption = linkCaption, LinkDescription = linkDescription };
		Posts.Add(post);
		Console.WriteLine("[Facebook] feed post: " + post.Id + " link=" + link + " name=" + linkName + " caption=" + linkCaption + " description=" + linkDescription);
		if (callback != null) callback(new FBResult("{\"id\":\"" + post.Id + "\"}"));
	}

	public static void PublishInstall(FacebookDelegate callback)
	{
		if (callback != null) callback(new FBResult("{\"success\":true}"));
	}

	// Bases of the SDK's platform loaders (src/Facebook/AndroidFacebookLoader.cs).
	public abstract class RemoteFacebookLoader
	{
		protected abstract string className { get; }
	}

	public abstract class CompiledFacebookLoader
	{
		protected abstract IFacebook fb { get; }
	}
}

// Stand-in for the SDK's FBResult: the reply text and the error (null on success).
public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}
