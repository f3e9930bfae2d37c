// Stand-in for the game's own HTTP server, the one ServerManager calls: every request is a POST of
// the form fields "type" and "data" (JSON). It keeps the users (level, records, inventory,
// achievements) and their mails in memory and answers from what it was sent; data it cannot read
// is answered "failed", an unknown type with 400. Start: dotnet run --project stubs/GameServer -- PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

/// <summary>The game server on 127.0.0.1 at a port, answering one request at a time until stopped.</summary>
public class GameServer
{
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, JsonObject> users = new Dictionary<string, JsonObject>();
	readonly Dictionary<string, List<JsonObject>> mailboxes = new Dictionary<string, List<JsonObject>>();
	int lastMailId;

	public GameServer(int port)
	{
		Url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public string Url { get; private set; }

	public void Stop()
	{
		listener.Close();
	}

	static void Main(string[] args)
	{
		var server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 8090);
		Console.WriteLine("Game server on " + server.Url);
		Thread.Sleep(Timeout.Infinite);
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }

			string body;
			using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
			var form = HttpUtility.ParseQueryString(body);
			Console.WriteLine(form["type"] + " " + form["data"]);
			string answer = Answer(form["type"], form["data"]);
			if (answer == null) context.Response.StatusCode = 400;
			byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "unknown request type");
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	/// <summary>The answer to one request, or null for a type the game does not send.</summary>
	public string Answer(string type, string data)
	{
		lock (users)
		{
			try
			{
				JsonNode sent = JsonNode.Parse(data);
				switch (type)
				{
				case "LoginRegister":
					if (!users.ContainsKey(Id(sent))) Update(sent);
					return users[Id(sent)].ToJsonString();
				case "UpdateUserInfo":
				case "UpdateAllInfo":
				case "UpdateInven":
				case "UpdateRecord":
					return Update(sent).ToJsonString();
				case "GetUserInfoList":
					var list = new JsonArray();
					foreach (JsonNode asked in sent.AsArray())
					{
						JsonObject user;
						if (users.TryGetValue(Id(asked), out user)) list.Add(user.DeepClone());
					}
					return list.ToJsonString();
				case "Message":
					return Message(sent);
				}
				return null;
			}
			catch (Exception e)
			{
				Console.WriteLine("failed: " + e.Message);
				return "failed";
			}
		}
	}

	static string Id(JsonNode node)
	{
		return node["id"].ToString();
	}

	/// <summary>Keeps what was sent on the user (made if new); a record replaces the one of its level.</summary>
	JsonObject Update(JsonNode sent)
	{
		string id = Id(sent);
		JsonObject user;
		if (!users.TryGetValue(id, out user))
			users[id] = user = new JsonObject { ["id"] = id, ["max_level"] = 1, ["records"] = new JsonArray(), ["inven"] = new JsonArray(), ["achieve"] = new JsonArray() };
		foreach (KeyValuePair<string, JsonNode> field in sent.AsObject())
		{
			if (field.Key != "records") user[field.Key] = field.Value.DeepClone();
			else
			{
				JsonArray records = user["records"].AsArray();
				foreach (JsonNode record in field.Value.AsArray())
				{
					JsonNode kept = records.FirstOrDefault(r => r["level"].ToString() == record["level"].ToString());
					if (kept != null) records.Remove(kept);
					records.Add(record.DeepClone());
				}
			}
		}
		user["id"] = id;
		return user;
	}

	/// <summary>heartsend and heartrequest go to each addressee's mailbox; msg_check lists a mailbox, msg_remove takes one out.</summary>
	string Message(JsonNode sent)
	{
		string kind = sent["type"].ToString();
		if (kind == "msg_check") return new JsonArray(Mailbox(Id(sent)).Select(mail => mail.DeepClone()).ToArray()).ToJsonString();
		if (kind == "msg_remove")
		{
			Mailbox(Id(sent)).RemoveAll(mail => mail["id"].ToString() == sent["msg_id"].ToString());
			return "success";
		}
		foreach (JsonNode to in sent["to_id"].AsArray())
			Mailbox(Id(to)).Add(new JsonObject { ["id"] = (++lastMailId).ToString(), ["type"] = kind, ["from_id"] = sent["from_id"].DeepClone(),
				["count"] = sent["count"].DeepClone(), ["text"] = sent["text"].DeepClone() });
		return "success";
	}

	List<JsonObject> Mailbox(string id)
	{
		List<JsonObject> mails;
		if (!mailboxes.TryGetValue(id, out mails)) mailboxes[id] = mails = new List<JsonObject>();
		return mails;
	}
}
