// Stand-in for the Facebook sign-in SDK. A login signs in as a local user: the users, each with
// the ids of its friends, come from a JSON file that the setting FB_USERS (an environment
// variable) names, and FB_USER picks the user by id (by default the file's first). API answers
// the graph paths the game calls (profile, friends, pictures) from that file; what is posted
// (scores, photos), fed and requested is kept in `requests`, logged and answered. Without the
// file a login, and every call that needs a user, answers "not logged in".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST }
}

public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }

	public string Error { get; private set; }
}

public static class FB
{
	private const string NotLoggedIn = "not logged in";

	/// <summary>What was posted, fed and requested, in order.</summary>
	public static readonly List<string> requests = new List<string>();

	private static Dictionary<string, Dictionary<string, object>> users;
	private static Dictionary<string, object> me;
	private static string folder;

	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn { get { return me != null; } }

	public static string UserId { get { return IsLoggedIn ? (string)me["id"] : string.Empty; } }

	public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null) onInitComplete();
	}

	/// <summary>Host hook: a new start of the app, not initialised, signed out, nothing kept.</summary>
	public static void Reset()
	{
		IsInitialized = false;
		me = null;
		requests.Clear();
	}

	public static void Login(string scope, Facebook.FacebookDelegate callback)
	{
		string file = Environment.GetEnvironmentVariable("FB_USERS");
		string id = Environment.GetEnvironmentVariable("FB_USER");
		if (!string.IsNullOrEmpty(file) && File.Exists(file))
		{
			folder = Path.GetDirectoryName(Path.GetFullPath(file));
			users = new Dictionary<string, Dictionary<string, object>>();
			foreach (Dictionary<string, object> user in (List<object>)Json.Deserialize(File.ReadAllText(file)))
			{
				users[(string)user["id"]] = user;
				if (string.IsNullOrEmpty(id)) id = (string)user["id"];
			}
			me = Find(id);
		}
		Debug.Log("[FB] Login(" + scope + ") as " + (IsLoggedIn ? UserId : "no user of the file FB_USERS: " + NotLoggedIn));
		Answer(callback, IsLoggedIn ? new Dictionary<string, object> { { "user_id", UserId } } : null, NotLoggedIn);
	}

	public static void Logout()
	{
		me = null;
	}

	public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		string fields = formData == null ? string.Empty : " " + string.Join("&", formData.Select(field => field.Key + "=" + field.Value));
		Answer(callback, Graph(query, method, fields), "no answer to " + method + " " + query);
	}

	public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, WWWForm formData)
	{
		Answer(callback, Graph(query, method, string.Empty), "no answer to " + method + " " + query);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
		string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
		Facebook.FacebookDelegate callback = null)
	{
		Answer(callback, Keep("Feed " + linkName + ":" + linkCaption + " " + link, "id"), NotLoggedIn);
	}

	/// <summary>With no addressees the SDK lets the user pick friends; here every friend not excluded is picked.</summary>
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", Facebook.FacebookDelegate callback = null)
	{
		if (IsLoggedIn && to == null) to = Friends(me).Select(friend => (string)((Dictionary<string, object>)friend)["id"]).Except(excludeIds ?? new string[0]).ToArray();
		Dictionary<string, object> answer = Keep("AppRequest to " + (to == null ? string.Empty : string.Join(",", to)) + ": " + title + " / " + message, "request");
		if (answer != null) answer["to"] = to;
		Answer(callback, answer, NotLoggedIn);
	}

	/// <summary>The graph's answer: the user's profile, friends and pictures from the file; a post is kept.</summary>
	private static object Graph(string query, Facebook.HttpMethod method, string fields)
	{
		if (!IsLoggedIn) return null;
		string path = query.Split('?')[0].Trim('/');
		if (method == Facebook.HttpMethod.POST) return Keep("API POST " + path + fields, "id");
		string[] parts = path.Split('/');
		Dictionary<string, object> user = parts[0] == "me" ? me : Find(parts[0]);
		if (user == null || parts.Length > 2) return null;
		if (parts.Length == 1) return Profile(user);
		if (parts[1] == "friends") return new Dictionary<string, object> { { "data", Friends(user) } };
		if (parts[1] == "picture") return Picture(user);
		return null;
	}

	private static Dictionary<string, object> Find(string id)
	{
		Dictionary<string, object> user = null;
		if (users != null) users.TryGetValue(id, out user);
		return user;
	}

	private static Dictionary<string, object> Profile(Dictionary<string, object> user)
	{
		var profile = new Dictionary<string, object>(user);
		profile.Remove("friends");
		profile["name"] = user["first_name"] + " " + user["last_name"];
		profile["picture"] = Picture(user);
		return profile;
	}

	/// <summary>The picture the file names, a path beside the file, as a file URL; none gives an empty URL.</summary>
	private static Dictionary<string, object> Picture(Dictionary<string, object> user)
	{
		object file;
		string url = user.TryGetValue("picture", out file) ? new Uri(Path.Combine(folder, (string)file)).AbsoluteUri : string.Empty;
		return new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", url } } } };
	}

	private static List<object> Friends(Dictionary<string, object> user)
	{
		var friends = new List<object>();
		object ids;
		if (user.TryGetValue("friends", out ids))
			foreach (object id in (List<object>)ids)
				if (users.ContainsKey((string)id)) friends.Add(Profile(users[(string)id]));
		return friends;
	}

	/// <summary>Keeps and logs what the signed-in user sent, answered with its number under the given key.</summary>
	private static Dictionary<string, object> Keep(string request, string key)
	{
		if (!IsLoggedIn) return null;
		requests.Add(request);
		Debug.Log("[FB] " + request);
		return new Dictionary<string, object> { { key, requests.Count.ToString() } };
	}

	/// <summary>The answer as JSON text, or the error when there is none (not logged in, whatever was asked).</summary>
	private static void Answer(Facebook.FacebookDelegate callback, object answer, string error)
	{
		if (callback != null) callback(answer == null ? new FBResult(string.Empty, IsLoggedIn ? error : NotLoggedIn) : new FBResult(Json.Serialize(answer), null));
	}
}
