// Stand-in for the game's CDN (http://cdn.game.example): the console program that runs AssetServer until
// Ctrl+C (settings: see AssetServer.cs).
using System;
using System.Threading;

static class Program
{
	static void Main()
	{
		AssetServer.Start(AssetServer.port, AssetServer.folder);
		Console.WriteLine("Asset server: http://127.0.0.1:" + AssetServer.port + "/ serving " + AssetServer.folder);
		ManualResetEvent stop = new ManualResetEvent(false);
		Console.CancelKeyPress += (sender, e) =>
		{
			e.Cancel = true;
			stop.Set();
		};
		stop.WaitOne();
		AssetServer.Stop();
	}
}
