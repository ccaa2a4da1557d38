using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace SOLNOTEC.Support
{
	public class SOLNOTECHttp : IDisposable
	{
		public Action<string> onConsole;
		public SOLNOTECHttp()
		{
			client = new HttpClient();
		}
		/// <summary>
		/// The last response, or null when the last request got none (e.g. nothing listens).
		/// </summary>
		public HttpResponseMessage Response { get; private set; }
		/// <summary>
		/// The body of the last response, or null when there was none.
		/// </summary>
		public string getContentString()
		{
			return content;
		}
		/// <summary>
		/// Returns the body on a success status, otherwise null; Response and getContentString
		/// tell what came back.
		/// </summary>
		public string get(string url, string accessToken)
		{
			return send(new HttpRequestMessage(HttpMethod.Get, url), accessToken);
		}
		public string postJson(string url, string json, string accessToken)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
			{
				Content = new StringContent(json, Encoding.UTF8, "application/json")
			};
			return send(request, accessToken);
		}
		public void Dispose()
		{
			onConsole?.Invoke("SOLNOTECHttp.Dispose");
			Response?.Dispose();
			Response = null;
			content = null;
			client.Dispose();
		}
		private string send(HttpRequestMessage request, string accessToken)
		{
			onConsole?.Invoke("SOLNOTECHttp: " + request.Method + " " + request.RequestUri);
			Response?.Dispose();
			Response = null;
			content = null;
			if (!string.IsNullOrEmpty(accessToken))
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			}
			try
			{
				using (request)
				{
					Response = client.SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();
					content = Response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
				}
			}
			catch (Exception e)
			{
				onConsole?.Invoke("SOLNOTECHttp: " + e.Message);
				return null;
			}
			onConsole?.Invoke("SOLNOTECHttp: " + (int)Response.StatusCode + " " + content);
			return Response.IsSuccessStatusCode ? content : null;
		}
		HttpClient client;
		string content;
	}
}
