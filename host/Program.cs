// The host, in place of Unity: it builds the scene's one object, which carries the game's MainLoop script
// (named by class, as the scene names it), and runs the engine stand-in's frame loop.
//   HOST_FRAMES  stop after this many frames (default: run until the game quits)
// Standard input may hand it, one a line: "tap X Y" (a touch at screen pixels X, Y, from the bottom left),
// "focus 0" or "focus 1", "quit".
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();

	// the first scene's object; it stays through a scene load (the game restarts itself from Initialization)
	static void BuildScene(int index)
	{
		if (index != 0) return;
		GameObject main = new GameObject("Main");
		main.AddComponent(Type.GetType("MainLoop, Assembly-CSharp", true));
		UnityEngine.Object.DontDestroyOnLoad(main);
	}

	static void Main()
	{
		SceneManager.buildScene = BuildScene;
		BuildScene(0);
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
		});
		reader.IsBackground = true;
		reader.Start();

		int frames = int.Parse(StandInSettings.Get("HOST_FRAMES", "0"));
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		bool touching = false;
		for (int n = 0; (frames == 0 || n < frames) && !UnityEngine.Application.quitRequested; n++)
		{
			if (touching)
			{
				Input.TouchUp(0);
				touching = false;
			}
			string command;
			if (commands.TryDequeue(out command)) touching = Apply(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			double wait = 1.0 / Math.Max(UnityEngine.Application.targetFrameRate, 30) - (clock.Elapsed.TotalSeconds - last);
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			double now = clock.Elapsed.TotalSeconds;
			Player.Frame((float)(now - last));
			last = now;
		}
		Player.Quit();
	}

	// gives true when a touch went down this frame
	static bool Apply(string[] words)
	{
		if (words.Length == 3 && words[0] == "tap")
		{
			Input.TouchDown(0, new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
			return true;
		}
		if (words.Length == 2 && words[0] == "focus") Player.Focus(words[1] == "1");
		if (words.Length == 1 && words[0] == "quit") UnityEngine.Application.Quit();
		return false;
	}
}
