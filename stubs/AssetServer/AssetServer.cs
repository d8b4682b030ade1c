// Stand-in for the game's CDN (http://cdn.game.example): serves the files of a folder over HTTP on this
// machine, so that GET /android_v21/<bundle> answers the bundle file, and a missing file 404.
//   ASSET_SERVER_PORT    the port on 127.0.0.1 (default 8421)
//   ASSET_SERVER_FOLDER  the folder served as the site's root (default: the nearest folder holding android_v21/,
//                        or stubs/AssetServer, walking up from the current folder, then from the program's folder)
using System;
using System.IO;
using System.Net;
using System.Threading;

public static class AssetServer
{
	private static HttpListener listener;
	private static Thread worker;
	private static string root;

	// serves folder at http://127.0.0.1:port/ until Stop
	public static void Start(int port, string folder)
	{
		root = Path.GetFullPath(folder);
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		HttpListener serving = listener;
		worker = new Thread(() => Serve(serving));
		worker.IsBackground = true;
		worker.Start();
	}

	public static void Stop()
	{
		if (listener == null) return;
		listener.Close();
		listener = null;
		worker.Join();
	}

	public static int port
	{
		get
		{
			int value;
			string set = Environment.GetEnvironmentVariable("ASSET_SERVER_PORT");
			return int.TryParse(set, out value) && value > 0 ? value : 8421;
		}
	}

	public static string folder
	{
		get
		{
			string set = Environment.GetEnvironmentVariable("ASSET_SERVER_FOLDER");
			if (!string.IsNullOrEmpty(set)) return set;
			return Find(Directory.GetCurrentDirectory()) ?? Find(AppContext.BaseDirectory) ?? AppContext.BaseDirectory;
		}
	}

	// the nearest folder at or above start that holds android_v21/, or the project's folder below it
	private static string Find(string start)
	{
		for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
		{
			if (Directory.Exists(Path.Combine(d.FullName, "android_v21"))) return d.FullName;
			string project = Path.Combine(d.FullName, "stubs", "AssetServer");
			if (Directory.Exists(Path.Combine(project, "android_v21"))) return project;
		}
		return null;
	}

	private static void Serve(HttpListener serving)
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = serving.GetContext();
			}
			catch (Exception)
			{
				return; // stopped
			}
			ThreadPool.QueueUserWorkItem(_ => Answer(context));
		}
	}

	private static void Answer(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
			string file = Path.GetFullPath(Path.Combine(root, path));
			bool inside = file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
			if (!inside || !File.Exists(file))
			{
				response.StatusCode = 404;
			}
			else
			{
				byte[] data = File.ReadAllBytes(file);
				response.ContentType = "application/octet-stream";
				response.ContentLength64 = data.Length;
				response.OutputStream.Write(data, 0, data.Length);
			}
			Console.WriteLine(context.Request.HttpMethod + " /" + path + " " + response.StatusCode);
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("AssetServer: " + e.Message);
		}
		finally
		{
			try
			{
				response.Close();
			}
			catch (Exception)
			{
			}
		}
	}
}
