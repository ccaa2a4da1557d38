// A small working replacement for the notification server (ntfy-style JSON over HTTP), not the real server.
using System;
using System.Collections.Generic;
using System.Threading;

namespace NtfyServer
{
	public static class Program
	{
		/// <summary>
		/// Usage: --port N (0 picks a free port) and --token T, repeatable. Runs until Ctrl+C.
		/// </summary>
		public static int Main(string[] args)
		{
			int port = 8090;
			List<string> tokens = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if (args[i] == "--port" && int.TryParse(value, out port))
				{
					i++;
				}
				else if (args[i] == "--token" && value != null)
				{
					tokens.Add(value);
					i++;
				}
				else
				{
					Console.Error.WriteLine("usage: NtfyServer [--port N] [--token T]...");
					return 2;
				}
			}
			Server server = new Server(port, tokens.ToArray());
			server.Start();
			Console.WriteLine("NtfyServer (replacement) listening on http://127.0.0.1:" + server.Port + "/" + (tokens.Count > 0 ? "  tokens: " + tokens.Count : "  no tokens"));
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
