// Stand-in for the game's server (HTTP on localhost, the reply envelope, refusals and repeated requests); a plain stand-in, not the real server.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>Runs the stand-in server; tests start it in-process.</summary>
public class ServerHost
{
	public const string CurrentClientVersion = "1.0.0";

	readonly HttpListener listener = new();
	readonly Game game;
	readonly string minClientVersion;
	readonly Dictionary<string, string> answers = new();
	readonly object gate = new();

	public int Port { get; }
	public string Url => "http://localhost:" + Port + "/";
	/// <summary>Seconds added to the server clock (tests move time forward for cooldowns and refills).</summary>
	public int TimeOffset { get; set; }
	public int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TimeOffset;
	/// <summary>While true, requests are received but not answered (tests stall the connection).</summary>
	public volatile bool Hold;

	ServerHost(int port, string minClientVersion)
	{
		this.minClientVersion = minClientVersion;
		var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
		game = new Game(seed, () => Now);
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		listener.Prefixes.Add(Url);
	}

	public static ServerHost Start(int port = 0, string minClientVersion = null)
	{
		var host = new ServerHost(port, minClientVersion);
		host.listener.Start();
		Task.Run(host.Loop);
		Console.WriteLine("[GameServer] listening on " + host.Url + (minClientVersion != null ? " (min client version " + minClientVersion + ")" : ""));
		return host;
	}

	public void Stop()
	{
		listener.Close();
	}

	/// <summary>Ids of every user in memory (seeded players included).</summary>
	public IReadOnlyList<string> UserIds
	{
		get { lock (gate) return game.Users.Keys.ToList(); }
	}

	/// <summary>A user's whole state as the client receives it, or null for an unknown id.</summary>
	public string GetUserState(string userID)
	{
		lock (gate)
			return game.Users.TryGetValue(userID, out var u) ? game.StateOf(u).ToJsonString() : null;
	}

	/// <summary>Changes a user's stored state (e.g. gold) for a test.</summary>
	public void EditUser(string userID, Action<JsonObject> edit)
	{
		lock (gate)
			edit(game.Users[userID].State);
	}

	async Task Loop()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			_ = Task.Run(() => Serve(context));
		}
	}

	void Serve(HttpListenerContext context)
	{
		try
		{
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			var fields = Form.Parse(context.Request.Url.Query, context.Request.ContentType, body);
			string endPoint = context.Request.Url.AbsolutePath.Trim('/');
			while (Hold)
				Thread.Sleep(10);
			byte[] reply = Encoding.UTF8.GetBytes(Answer(endPoint, fields));
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = reply.Length;
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}
		catch (Exception e)
		{
			Console.WriteLine("[GameServer] error: " + e);
			try
			{
				context.Response.StatusCode = 500;
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>The JSON reply to one request; a requestID already answered gets the stored reply.</summary>
	public string Answer(string endPoint, Dictionary<string, string> fields)
	{
		lock (gate)
		{
			string key = fields.TryGetValue("requestID", out var requestID) ? (fields.GetValueOrDefault("userID") ?? "-") + " " + endPoint + " " + requestID : null;
			if (key != null && answers.TryGetValue(key, out var stored))
			{
				Console.WriteLine($"[GameServer] {endPoint} user={fields.GetValueOrDefault("userID") ?? "-"} repeated requestID {requestID}: same answer");
				return stored;
			}
			var (success, reason, data) = game.Handle(endPoint, fields, minClientVersion, out string who);
			var envelope = new JsonObject { ["serverTime"] = Now, ["success"] = success, ["reason"] = reason, ["data"] = data };
			string json = envelope.ToJsonString();
			if (key != null)
				answers[key] = json;
			Console.WriteLine($"[GameServer] {endPoint} user={who} {(success ? "ok" : reason)}");
			return json;
		}
	}
}

/// <summary>Form fields of a request: query string, url-encoded or multipart body.</summary>
static class Form
{
	public static Dictionary<string, string> Parse(string query, string contentType, string body)
	{
		var fields = new Dictionary<string, string>();
		AddUrlEncoded(fields, query.TrimStart('?'));
		if (contentType != null && contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
		{
			string boundary = "--" + contentType.Split("boundary=")[1].Trim('"');
			foreach (var part in body.Split(boundary))
			{
				int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (split < 0)
					continue;
				string headers = part.Substring(0, split);
				int nameAt = headers.IndexOf("name=\"", StringComparison.Ordinal);
				if (nameAt < 0)
					continue;
				nameAt += 6;
				string name = headers.Substring(nameAt, headers.IndexOf('"', nameAt) - nameAt);
				string value = part.Substring(split + 4);
				if (value.EndsWith("\r\n"))
					value = value.Substring(0, value.Length - 2);
				fields[name] = value;
			}
		}
		else
		{
			AddUrlEncoded(fields, body);
		}
		return fields;
	}

	static void AddUrlEncoded(Dictionary<string, string> fields, string text)
	{
		foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string name = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			fields[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}
	}
}
