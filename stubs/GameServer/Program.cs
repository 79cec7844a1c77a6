// Stand-in for the game's server (command line: --port N, --min-client-version V); a plain stand-in, not the real server.
namespace GameServer;

static class Program
{
	static void Main(string[] args)
	{
		int port = 9292;
		string minClientVersion = null;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--port")
				port = int.Parse(args[++i]);
			else if (args[i] == "--min-client-version")
				minClientVersion = args[++i];
		}
		var host = ServerHost.Start(port, minClientVersion);
		var stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
		stop.Wait();
		host.Stop();
	}
}
