/*
 * Links to an ntfy server and publishes JSON messages, with both paths holding the same lock. Link
 * clears isLinked, normalizes the server and replaces the HTTP client. It then requires a healthy
 * v1/health and, when a token is given, a successful v1/account. isLinked is set only when every
 * check passes. Publish relies on openClient, trims the text, then serializes and posts with the
 * stored token, parsing the reply through getJson.
 */
using SOLNOTEC.Support;
using Newtonsoft.Json;
using System;
using System.Net;

namespace SOLNOTEC.Devices
{
	public enum NtfyPriority
	{
		Min = 1,
		Low = 2,
		Default = 3,
		High = 4,
		Urgent = 5
	}
	public partial class SOLNOTECNtfy
	{
		/// <summary>
		/// Checks the server's health and, when a token is given, the token. A rejected token
		/// calls onInvalidToken before false is returned.
		/// </summary>
		public bool Link(string server, string accessToken)
		{
			onConsole?.Invoke("Link: " + server);
			lock (sync)
			{
				isLinked = false;
				Server = NormalizeServer(server);
				token = accessToken;
				if (stream != null) stream.Dispose();
				// The old client is disposed before any check runs, so no earlier client survives
				// a relink, even one that fails.
				stream = null;
				if (Server.Length == 0)
				{
					onError?.Invoke("NtfyDevice.Link server");
					return false;
				}
				stream = new SOLNOTECHttp { onConsole = onConsole };

				NtfyHealth health = getJson<NtfyHealth>("Link health", stream.get(Server + "v1/health", null));
				if (health == null || !health.healthy)
				{
					onError?.Invoke("NtfyDevice.Link not healthy: " + Server);
					return false;
				}
				if (!string.IsNullOrEmpty(token))
				{
					string account = CheckResponse("Link token", stream.get(Server + "v1/account", token));
					if (account == null)
					{
						// The status comes from the latest request, the account call; only 401 or
						// 403 counts as a bad token, and other failures just return false.
						HttpStatusCode? status = stream.Response?.StatusCode;
						if (status == HttpStatusCode.Unauthorized || status == HttpStatusCode.Forbidden)
						{
							onInvalidToken?.Invoke();
						}
						return false;
					}
				}
				isLinked = true;
				return true;
			}
		}
		/// <summary>
		/// Posts the message as JSON to the server's root. Title and message are cut to maxTitle
		/// and maxMessage first.
		/// </summary>
		public NtfyResponse Publish(NtfyMessage message)
		{
			onConsole?.Invoke("Publish: " + message.topic);
			lock (sync)
			{
				if (!openClient("Publish"))
				{
					return null;
				}
				message.title = trim(message.title, maxTitle);
				message.message = trim(message.message, maxMessage);
				string json = JsonConvert.SerializeObject(message.toJson());
				return getJson<NtfyResponse>("Publish", stream.postJson(Server, json, token));
			}
		}
		private T getJson<T>(string name, string text) where T : class
		{
			T body = null;
			try
			{
				// Null text skips parsing, and a parse error is reported and leaves body null;
				// either way, CheckResponse receives the result.
				if (text != null)
				{
					body = JsonConvert.DeserializeObject<T>(text);
				}
			}
			catch (Exception e)
			{
				onException?.Invoke(name, e);
			}
			return CheckResponse(name, body);
		}
		readonly object sync = new object();
		string token;
	}
}
