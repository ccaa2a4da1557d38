// A small working replacement for the notification server (ntfy-style JSON over HTTP), not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace NtfyServer
{
	/// <summary>
	/// One accepted message as it arrived.
	/// </summary>
	public class Message
	{
		public string id;
		public long time;
		public string topic;
		public string title;
		public string message;
		public int? priority;
		public string[] tags;
		public string click;
	}
	/// <summary>
	/// Bound to 127.0.0.1. Answers GET /v1/health, GET /v1/account and JSON publishing at POST /.
	/// When tokens are given, requests other than the health check need one of them as a bearer
	/// token. Port 0 picks a free port; Port tells which after Start.
	/// </summary>
	public class Server
	{
		public Server(int port, params string[] tokens)
		{
			requestedPort = port;
			this.tokens = tokens ?? new string[0];
		}
		public int Port { get; private set; }
		public Action<string> onConsole = Console.WriteLine;
		public Message[] Messages
		{
			get { lock (messages) return messages.ToArray(); }
		}
		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, requestedPort);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(acceptLoop);
		}
		public void Stop()
		{
			listener?.Stop();
		}
		async Task acceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = await listener.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => serve(client));
			}
		}
		void serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					stream.ReadTimeout = 10000;
					(int status, string body) = handle(stream);
					byte[] content = Encoding.UTF8.GetBytes(body + "\n");
					string head = $"HTTP/1.1 {status} {reason(status)}\r\nContent-Type: application/json\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n";
					stream.Write(Encoding.ASCII.GetBytes(head));
					stream.Write(content);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("NtfyServer: " + e.Message);
				}
			}
		}
		(int, string) handle(NetworkStream stream)
		{
			string[] lines = readHead(stream).Split("\r\n");
			string[] request = lines[0].Split(' ');
			string method = request[0];
			string path = request.Length > 1 ? request[1].Split('?')[0] : "/";
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string line in lines.Skip(1))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
			}
			if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
			{
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
			}
			headers.TryGetValue("Content-Length", out string length);
			// A chunked request body with no Content-Length is read as empty here and is then
			// refused as invalid JSON, whereas ntfy reads chunked bodies.
			string body = readBody(stream, int.TryParse(length, out int n) ? n : 0);

			if (method == "GET" && path == "/v1/health")
			{
				return (200, "{\"healthy\":true}");
			}
			// Only these routes exist in this stub, so posting a plain-text body to POST or PUT
			// /<topic>, or subscribing through GET /<topic>/json, gets 404, unlike ntfy, which
			// supports both.
			bool known = (method == "GET" && path == "/v1/account") || ((method == "POST" || method == "PUT") && path == "/");
			if (!known)
			{
				return error(404, 40401, "page not found", "");
			}
			if (tokens.Length > 0)
			{
				headers.TryGetValue("Authorization", out string authorization);
				// Only a bearer token is accepted here, and any other Authorization header gets
				// 401, whereas ntfy also accepts HTTP Basic credentials.
				if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
				{
					return error(401, 40101, "unauthorized", authLink);
				}
				if (!tokens.Contains(authorization.Substring(7).Trim()))
				{
					return error(403, 40301, "forbidden", authLink);
				}
			}
			if (path == "/v1/account")
			{
				return (200, JsonSerializer.Serialize(new Dictionary<string, object> { ["username"] = tokens.Length > 0 ? "user" : "*" }));
			}
			return publish(body);
		}
		(int, string) publish(string body)
		{
			Dictionary<string, JsonElement> fields;
			try
			{
				fields = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(body);
			}
			catch (JsonException)
			{
				fields = null;
			}
			if (fields == null)
			{
				return error(400, 40000, "invalid request: body must be a JSON message", publishLink);
			}
			Message m = new Message
			{
				id = newId(),
				time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
				topic = text(fields, "topic"),
				title = text(fields, "title"),
				message = text(fields, "message") ?? string.Empty,
				click = text(fields, "click")
			};
			if (m.topic == null || !topicRule.IsMatch(m.topic))
			{
				return error(400, 40009, "invalid request: topic invalid", publishLink);
			}
			if (fields.TryGetValue("priority", out JsonElement p) && p.ValueKind == JsonValueKind.Number && p.TryGetInt32(out int priority))
			{
				m.priority = priority;
			}
			if (fields.TryGetValue("tags", out JsonElement t) && t.ValueKind == JsonValueKind.Array)
			{
				m.tags = t.EnumerateArray().Select(e => e.ToString()).ToArray();
			}
			// Messages are kept only in this in-memory list and are never delivered to subscribers
			// or expired, unlike ntfy, which caches them and delivers them.
			lock (messages) messages.Add(m);
			onConsole?.Invoke(string.Format("{0}  title: {1}  message: {2}  priority: {3}  tags: {4}",
				m.topic, oneLine(m.title), oneLine(m.message), m.priority?.ToString() ?? "-", m.tags == null ? "-" : string.Join(",", m.tags)));

			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				["id"] = m.id,
				["time"] = m.time,
				["event"] = "message",
				["topic"] = m.topic,
				["message"] = m.message
			};
			foreach (KeyValuePair<string, JsonElement> f in fields)
			{
				if (!answer.ContainsKey(f.Key))
				{
					answer[f.Key] = f.Value;
				}
			}
			return (200, JsonSerializer.Serialize(answer));
		}
		static (int, string) error(int http, int code, string message, string link)
		{
			return (http, JsonSerializer.Serialize(new Dictionary<string, object> { ["code"] = code, ["http"] = http, ["error"] = message, ["link"] = link }));
		}
		static string text(Dictionary<string, JsonElement> fields, string name)
		{
			return fields.TryGetValue(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}
		static string oneLine(string s)
		{
			return s == null ? "-" : s.Replace("\r", "\\r").Replace("\n", "\\n");
		}
		static string newId()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			return new string(Enumerable.Range(0, 12).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
		}
		static string reason(int status)
		{
			switch (status)
			{
				case 200: return "OK";
				case 400: return "Bad Request";
				case 401: return "Unauthorized";
				case 403: return "Forbidden";
				default: return "Not Found";
			}
		}
		static string readHead(Stream stream)
		{
			List<byte> head = new List<byte>();
			while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
			{
				int b = stream.ReadByte();
				if (b < 0) throw new IOException("connection closed in the request head");
				head.Add((byte)b);
			}
			return Encoding.ASCII.GetString(head.ToArray(), 0, head.Count - 4);
		}
		static string readBody(Stream stream, int length)
		{
			byte[] body = new byte[length];
			stream.ReadExactly(body, 0, length);
			return Encoding.UTF8.GetString(body);
		}

		const string authLink = "https://docs.ntfy.sh/publish/#authentication";
		const string publishLink = "https://docs.ntfy.sh/publish/";
		static readonly Regex topicRule = new Regex("^[-_A-Za-z0-9]{1,64}$");
		readonly int requestedPort;
		readonly string[] tokens;
		readonly List<Message> messages = new List<Message>();
		TcpListener listener;
	}
}
