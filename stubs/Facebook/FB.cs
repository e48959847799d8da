// Stand-in for the Facebook SDK for Unity (FB, FBResult, FacebookDelegate, Facebook.HttpMethod): a sign-in
// service with no network. Init calls back, Login grants the asked scope, "me/permissions" lists what was
// granted and posts are kept for a test to read. Callbacks run on the main thread during the next frame,
// as the SDK's did.
using System;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST
	}
}

public delegate void InitDelegate();

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult(string text, string error = null)
	{
		this.Text = text;
		this.Error = error;
	}
}

/// <summary>
/// A call the game made to FB.API with POST: the query, and the fields (Dictionary) or the form (WWWForm) it sent.
/// </summary>
public class FBPost
{
	public string Query;
	public Dictionary<string, string> Fields;
	public WWWForm Form;
}

public static class FB
{
	private static readonly List<string> granted = new List<string>();

	/// <summary>Every POST made through API, oldest first.</summary>
	public static readonly List<FBPost> Posts = new List<FBPost>();

	/// <summary>When set, Login is cancelled by the user: nothing is granted and the user stays logged out.</summary>
	public static bool LoginDeclined;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }

	/// <summary>Logged out, nothing granted, no posts, not initialised.</summary>
	public static void Reset()
	{
		granted.Clear();
		Posts.Clear();
		LoginDeclined = false;
		IsInitialized = false;
		IsLoggedIn = false;
	}

	public static void Init(InitDelegate onInitComplete)
	{
		Engine.Post(() =>
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		});
	}

	/// <summary>scope: comma-separated permissions, all granted (unless LoginDeclined).</summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		Engine.Post(() =>
		{
			if (LoginDeclined)
			{
				Reply(callback, new FBResult("{\"cancelled\":true}"));
				return;
			}
			foreach (string p in (scope ?? "").Split(','))
				if (p.Trim().Length > 0 && !granted.Contains(p.Trim()))
					granted.Add(p.Trim());
			IsLoggedIn = true;
			Reply(callback, new FBResult("{\"access_token\":\"stand-in-token\",\"user_id\":\"1\"}"));
		});
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		Call(query, method, callback, formData, null);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
	{
		Call(query, method, callback, null, formData);
	}

	private static void Call(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> fields, WWWForm form)
	{
		Engine.Post(() =>
		{
			if (!IsLoggedIn)
			{
				Reply(callback, new FBResult(null, "An active access token must be used to query information about the current user."));
				return;
			}
			if (method == HttpMethod.GET && query == "me/permissions")
			{
				List<object> data = new List<object>();
				foreach (string p in granted)
					data.Add(new Dictionary<string, object> { { "permission", p }, { "status", "granted" } });
				Reply(callback, new FBResult(Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "data", data } })));
				return;
			}
			if (method == HttpMethod.POST)
			{
				Posts.Add(new FBPost { Query = query, Fields = fields == null ? null : new Dictionary<string, string>(fields), Form = form });
				Reply(callback, new FBResult("{\"id\":\"" + Posts.Count + "\"}"));
				return;
			}
			Reply(callback, new FBResult(null, "Unknown path components: /" + query));
		});
	}

	private static void Reply(FacebookDelegate callback, FBResult result)
	{
		if (callback != null)
			callback(result);
	}
}
