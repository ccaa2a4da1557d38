/*
 * Each test runs SOLNOTECNtfy against a local NtfyServer that requires a token, and is given a
 * fresh server and client. Link is tried against the running server, against a closed port and
 * against a bare TCP listener that answers 502. Success and failure are checked through the
 * messages the server received and the client's LastError.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SOLNOTEC.Devices;
using Xunit;

public class NtfyClientTests : IDisposable
{
	const string token = "tk_test";
	/// <summary>
	/// Port 0 lets the operating system choose a free port, and the url reads it back through
	/// server.Port.
	/// </summary>
	readonly NtfyServer.Server server = new NtfyServer.Server(0, token);
	readonly SOLNOTECNtfy ntfy = new SOLNOTECNtfy();
	string url => "http://127.0.0.1:" + server.Port + "/";

	public NtfyClientTests() => server.Start();

	public void Dispose()
	{
		ntfy.Dispose();
		server.Stop();
	}

	[Fact]
	public void Send_publishes_the_message_the_server_receives()
	{
		Assert.True(ntfy.Link(url, token));
		// The title is 50 characters longer than maxTitle, so the server should receive it cut to
		// exactly maxTitle.
		string title = new string('t', SOLNOTECNtfy.maxTitle + 50);

		Assert.True(ntfy.Send("door", title, "Front door open", NtfyPriority.High, "warning, door"));

		NtfyServer.Message m = Assert.Single(server.Messages);
		// High priority arrives as 4, and the comma-separated tag string arrives as a trimmed
		// list.
		Assert.Equal(("door", title.Substring(0, SOLNOTECNtfy.maxTitle), "Front door open", (int?)4), (m.topic, m.title, m.message, m.priority));
		Assert.Equal(new[] { "warning", "door" }, m.tags);
		Assert.Null(ntfy.LastError);
	}

	[Theory]
	[InlineData(null, "door", 401, 40101, "unauthorized")]
	[InlineData(token, "bad topic!", 400, 40009, "invalid request: topic invalid")]
	public void Send_failure_leaves_the_server_error(string linkToken, string topic, int http, int code, string error)
	{
		// Link succeeds even with no token; the server only refuses at Send, and its code, HTTP
		// status and error text are kept in LastError.
		Assert.True(ntfy.Link(url, linkToken));

		Assert.False(ntfy.Send(topic, "t", "m"));

		Assert.Equal((code, http, error), (ntfy.LastError.code, ntfy.LastError.http, ntfy.LastError.error));
		Assert.Empty(server.Messages);
	}

	[Fact]
	public void Link_with_rejected_token_calls_onInvalidToken()
	{
		bool invalid = false;
		ntfy.onInvalidToken = () => invalid = true;

		// A rejected token makes Link fail with 403, calls onInvalidToken and leaves the client
		// unlinked.
		Assert.False(ntfy.Link(url, "tk_wrong"));

		Assert.True(invalid);
		Assert.False(ntfy.isLinked);
		Assert.Equal(403, ntfy.LastError.http);
	}

	[Fact]
	public void Link_fails_without_a_healthy_server()
	{
		// The port is bound and then released, so nothing should be listening on it; the failed
		// connection leaves LastError null because no HTTP answer came back.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Assert.False(ntfy.Link("http://127.0.0.1:" + port, null));
		Assert.Null(ntfy.LastError);

		TcpListener plain = new TcpListener(IPAddress.Loopback, 0);
		plain.Start();
		// This one-shot server reads request lines up to the blank line that ends the headers,
		// then answers 502 with an HTML body.
		Task.Run(() =>
		{
			using TcpClient c = plain.AcceptTcpClient();
			StreamReader reader = new StreamReader(c.GetStream());
			while (reader.ReadLine()?.Length > 0) { }
			StreamWriter writer = new StreamWriter(c.GetStream());
			writer.Write("HTTP/1.1 502 Bad Gateway\r\nContent-Type: text/html\r\nContent-Length: 12\r\nConnection: close\r\n\r\n<h1>502</h1>");
			writer.Flush();
		});
		try
		{
			Assert.False(ntfy.Link("http://127.0.0.1:" + ((IPEndPoint)plain.LocalEndpoint).Port, null));
			// A non-JSON error reply is recorded as its status code with the text "http 502".
			Assert.Equal((502, "http 502"), (ntfy.LastError.http, ntfy.LastError.error));
			Assert.False(ntfy.isLinked);
		}
		finally
		{
			// The listener is stopped even if an assertion fails, which also ends the one-shot
			// server if it is still waiting.
			plain.Stop();
		}
	}
}
