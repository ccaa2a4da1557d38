/*
 * Publishes notifications to an ntfy server through the HTTP helper held in stream, and offers
 * static helpers that normalize a server address, check topic names, parse priorities and split
 * tag lists. Send packs its arguments into an NtfyMessage and reports success when Publish returns
 * a result. openClient gates calls on a linked stream, and CheckResponse turns a reply without a
 * body into LastError and an onError report.
 */
using SOLNOTEC.Support;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace SOLNOTEC.Devices
{
	public partial class SOLNOTECNtfy : IDisposable
	{
		public const string defServer = "https://ntfy.sh/";
		public const int maxMessage = 4096;
		public const int maxTitle = 250;
		public Action<string, Exception> onException;
		public Action<string> onError;
		public Action onInvalidToken;
		public SOLNOTECNtfy()
		{
		}
		private static readonly Regex TopicRegex = new Regex("^[-_A-Za-z0-9]{1,64}$");
		public bool isLinked { get; private set; } = false;
		public string Server { get; private set; } = defServer;
		public NtfyError LastError { get; private set; }
		/// <summary>
		/// Setting the handler also passes it to the current stream, so console tracing follows a
		/// handler swap.
		/// </summary>
		public Action<string> onConsole
		{
			get { return consoleHandler; }
			set
			{
				consoleHandler = value;
				if (stream != null)
				{
					stream.onConsole = value;
				}
			}
		}
		public void Dispose()
		{
			onConsole?.Invoke("Dispose");
			if (stream != null) stream.Dispose();
			stream = null;
			isLinked = false;
		}
		/// <summary>
		/// Tags arrive as one comma- or space-separated string; a blank string leaves tags null, so
		/// toJson omits them.
		/// </summary>
		public bool Send(string topic, string title, string message, NtfyPriority? priority = null, string tags = null, string click = null)
		{
			onConsole?.Invoke(string.Format("Send: {0}  {1}  '{2}'  {3}  {4}'  '{5}'", topic, title, message, priority, tags, click));
			NtfyMessage m = new NtfyMessage
			{
				topic = topic,
				title = title,
				message = message,
				priority = priority,
				tags = SplitTags(tags),
				click = click
			};
			return Publish(m) != null;
		}
		public static string NormalizeServer(string server)
		{
			if (string.IsNullOrWhiteSpace(server))
			{
				return defServer;
			}

			string s = server.Trim();
			if (!s.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !s.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				s = "https://" + s;
			}

			if (!s.EndsWith("/"))
			{
				s += "/";
			}

			if (!Uri.TryCreate(s, UriKind.Absolute, out Uri result))
			{
				return string.Empty;
			}

			return s;
		}
		/// <summary>
		/// Allows 1 to 64 letters, digits, hyphens or underscores after trimming, so ' alerts '
		/// passes but 'my topic' fails on its space.
		/// </summary>
		public static bool IsValidTopic(string topic)
		{
			return !string.IsNullOrWhiteSpace(topic) && TopicRegex.IsMatch(topic.Trim());
		}
		/// <summary>
		/// Accepts a number from 1 to 5, cast directly, or an enum name in any case with spaces
		/// around it; urgent maps to Urgent explicitly. 7, 0 or an unknown word gives null.
		/// </summary>
		public static NtfyPriority? ParsePriority(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return null;
			}

			string s = text.Trim().ToLowerInvariant();
			if (int.TryParse(s, out int number))
			{
				if (number < 1 || number > 5)
				{
					return null;
				}

				return (NtfyPriority)number;
			}

			if (s == "urgent")
			{
				return NtfyPriority.Urgent;
			}
			if (!Enum.TryParse(s, ignoreCase: true, out NtfyPriority result) || !Enum.IsDefined(typeof(NtfyPriority), result))
			{
				return null;
			}

			return result;
		}
		/// <summary>
		/// Splits on commas and spaces, so 'warning, skull  cat' gives warning, skull and cat;
		/// input that yields no tags gives null rather than an empty array.
		/// </summary>
		public static string[] SplitTags(string tags)
		{
			if (string.IsNullOrWhiteSpace(tags))
			{
				return null;
			}

			string[] values = (from t in tags.Split(new char[2] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
							   select t.Trim()
				into t
							   where t.Length > 0
							   select t).ToArray();
			if (values.Length == 0)
			{
				return null;
			}

			return values;
		}
		/// <summary>
		/// Returns true only when a stream exists and is linked; otherwise it reports the named
		/// operation through onError.
		/// </summary>
		private bool openClient(string message)
		{
			onConsole?.Invoke("openClient: " + message);
			if (stream != null && isLinked)
			{
				return true;
			}
			onError?.Invoke("NtfyDevice." + message + " open");
			return false;
		}
		/// <summary>
		/// Clears LastError, then returns a non-null body unchanged, and does the same when there
		/// is no response. With no body, it parses the reply text as an NtfyError when the text
		/// starts with {, and otherwise falls back to the HTTP status; a 429 with an empty body
		/// yields 'http 429'. A parse failure goes to onException and then to the fallback. This
		/// path always returns null.
		/// </summary>
		private T CheckResponse<T>(string name, T body) where T : class
		{
			onConsole?.Invoke("CheckResponse: " + name);
			LastError = null;
			HttpResponseMessage r = stream.Response;
			if (body != null || r == null)
			{
				return body;
			}
			int httpCode = (int)r.StatusCode;
			try
			{
				string text = stream.getContentString() ?? string.Empty;
				if (text.Length > 0 && text.TrimStart().StartsWith("{"))
				{
					LastError = JsonConvert.DeserializeObject<NtfyError>(text);
				}
			}
			catch (Exception e)
			{
				onException?.Invoke("CheckResponse: " + name, e);
			}

			if (LastError == null)
			{
				LastError = new NtfyError
				{
					http = httpCode,
					error = $"http {httpCode}"
				};
			}
			if (LastError.http == 0)
			{
				LastError.http = httpCode;
			}

			onError?.Invoke("NtfyDevice." + name + ": " + LastError.text);
			return null;
		}
		private string trim(string value, int max)
		{
			onConsole?.Invoke($"trim: max={max}");
			if (string.IsNullOrEmpty(value) || value.Length <= max)
			{
				return value;
			}

			return value.Substring(0, max);
		}
		Action<string> consoleHandler;
		SOLNOTECHttp stream;
	}
	public class NtfyError
	{
		public int code;

		public int http;

		public string error = string.Empty;

		public string link = string.Empty;

		/// <summary>
		/// Prefixes the code only when it is positive, so code 40401 with error 'not found' reads
		/// '40401 not found', while code 0 shows the error alone.
		/// </summary>
		public string text
		{
			get
			{
				if (code <= 0)
				{
					return error;
				}

				return $"{code} {error}";
			}
		}
		public NtfyError()
		{
		}
	}
	public class NtfyHealth
	{
		public bool healthy;
		public NtfyHealth()
		{
		}
	}
	public class NtfyMessage
	{
		public string topic;

		public string message;

		public string title;

		public NtfyPriority? priority;

		public string[] tags;

		public string click;

		public string icon;

		public bool markdown;

		public NtfyMessage()
		{
		}
		/// <summary>
		/// Always includes topic and adds each other key only when it holds a value; priority is
		/// sent as its integer and markdown only when true.
		/// </summary>
		public Dictionary<string, object> toJson()
		{
			Dictionary<string, object> d = new Dictionary<string, object> { ["topic"] = topic };
			if (!string.IsNullOrEmpty(message))
			{
				d["message"] = message;
			}
			if (!string.IsNullOrEmpty(title))
			{
				d["title"] = title;
			}
			if (priority.HasValue)
			{
				d["priority"] = (int)priority.Value;
			}
			if (tags != null && tags.Length != 0)
			{
				d["tags"] = tags;
			}
			if (!string.IsNullOrEmpty(click))
			{
				d["click"] = click;
			}
			if (!string.IsNullOrEmpty(icon))
			{
				d["icon"] = icon;
			}
			if (markdown)
			{
				d["markdown"] = true;
			}
			return d;
		}
	}
	public class NtfyResponse
	{
		public long time;

		public string id = string.Empty;

		public string @event = string.Empty;

		public string topic = string.Empty;

		public string message = string.Empty;

		public NtfyResponse()
		{
		}
	}
}
