// Part of a stand-in for the game's platform server: runs it alone until Ctrl+C.
using System;
using System.Threading;

namespace PlatformServer
{
	public static class Program
	{
		/// <summary>Usage: PlatformServer [port] (default 8765).</summary>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : Server.DefaultPort;
			using (Server server = new Server(port))
			{
				ManualResetEventSlim stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				Console.WriteLine("PlatformServer: listening on " + server.BaseUrl + " (Ctrl+C to stop)");
				stop.Wait();
			}
		}
	}
}
