using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteTra
{
	/// <summary>
	/// The framework's frame driver and clock: MainLoop hands it every frame (UpdateCycle).
	/// A frame: the before-update queue, BeforeUpdate of the registered objects, the managers and the
	/// environment (Application.Managers.cs), AfterUpdate of the registered objects, the after-update queue.
	/// </summary>
	public static partial class Application
	{
		private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		/// <summary>
		/// Removed objects are set to null here and only dropped at the end of UpdateCycle, so
		/// indices stay valid while the frame loops run.
		/// </summary>
		private static List<IUpdatableObject> updatableObjects = new List<IUpdatableObject>(50);
		private static bool needCompact;
		private static Queue<Action> executeBeforeUpdate = new Queue<Action>(20);
		private static Queue<Action> executeAfterUpdate = new Queue<Action>(20);

		/// <summary>
		/// Arguments the program was started with (name=value)
		/// </summary>
		public static Dictionary<string, string> execitionArgumants = new Dictionary<string, string>();
		/// <summary>
		/// Set by the page of a web player build (VK): the phone build has none
		/// </summary>
		public static bool isWebPlayer;
		/// <summary>
		/// Tester's profile: shows the testing menu
		/// </summary>
		public static bool isTesting;
		/// <summary>
		/// The latest server time (unix seconds) that the api server told
		/// </summary>
		public static int serverTime;

		public static event Action onScreenSizeChanged;
		public static event Action onApplicationRestartPreparing;
		public static event Action<string, string, LogType> logMessageReceived;

		/// <summary>
		/// Each argument is split at its first '='. Arguments without '=', or starting with it, are
		/// skipped. A repeated name keeps its last value.
		/// </summary>
		static Application()
		{
			foreach (string arg in System.Environment.GetCommandLineArgs())
			{
				int split = arg.IndexOf('=');
				if (split > 0) { execitionArgumants[arg.Substring(0, split)] = arg.Substring(split + 1); }
			}
			// Unity log messages are passed on only while someone subscribes to
			// logMessageReceived.
			UnityEngine.Application.logMessageReceived += (condition, stackTrace, type) =>
			{
				if (logMessageReceived != null) { logMessageReceived(condition, stackTrace, type); }
			};
		}

		/// <summary>
		/// Device clock, unix seconds
		/// </summary>
		public static int localTime
		{
			// Whole seconds since 1970 UTC; the fraction is cut off.
			get { return (int)(DateTime.UtcNow - epoch).TotalSeconds; }
		}

		public static void ExecuteBeforeUpdate(Action routine)
		{
			executeBeforeUpdate.Enqueue(routine);
		}

		public static void ExecuteAfterUpdate(Action routine)
		{
			executeAfterUpdate.Enqueue(routine);
		}

		/// <summary>
		/// Updates the object every frame (BeforeUpdate, AfterUpdate) until RemoveUpdatableObject
		/// </summary>
		public static void RegisterUpdatableObject(IUpdatableObject obj)
		{
			if (!updatableObjects.Contains(obj)) { updatableObjects.Add(obj); }
		}

		public static void RemoveUpdatableObject(IUpdatableObject obj)
		{
			int index = updatableObjects.IndexOf(obj);
			if (index < 0) { return; }
			// Nulling instead of removing lets an object remove itself, or another object, during
			// its own update without shifting the list under the running loop.
			updatableObjects[index] = null;
			needCompact = true;
		}

		public static void UpdateCycle(float deltaTime)
		{
			RunQueue(executeBeforeUpdate, "Before update");

			// The count is read before the loop, so objects registered during BeforeUpdate wait
			// for the next frame. It is read again below, so they still get AfterUpdate this
			// frame.
			int count = updatableObjects.Count;
			for (int i = 0; i < count; i++)
			{
				var obj = updatableObjects[i];
				if (obj == null) { continue; }
				try { obj.BeforeUpdate(deltaTime); }
				catch (Exception e) { UnityEngine.Debug.LogError("BeforeUpdate of " + obj + " exception: " + e.Message + "\n" + e.StackTrace); }
			}

			UpdateManagers(deltaTime);

			count = updatableObjects.Count;
			for (int i = 0; i < count; i++)
			{
				var obj = updatableObjects[i];
				if (obj == null) { continue; }
				try { obj.AfterUpdate(deltaTime); }
				catch (Exception e) { UnityEngine.Debug.LogError("AfterUpdate of " + obj + " exception: " + e.Message + "\n" + e.StackTrace); }
			}

			RunQueue(executeAfterUpdate, "After update");

			// Compaction runs only after both loops and both queues are done with the list.
			if (needCompact)
			{
				updatableObjects.RemoveAll(obj => obj == null);
				needCompact = false;
			}
		}

		/// <summary>
		/// The managers and the environment's frame (Application.Managers.cs)
		/// </summary>
		static partial void UpdateManagers(float deltaTime);

		// runs the routines queued before this run; those they queue wait for the next frame
		private static void RunQueue(Queue<Action> queue, string name)
		{
			// Only the routines present at the start run. Routines they queue wait for the next
			// frame, so a routine that re-queues itself cannot spin this loop forever.
			int count = queue.Count;
			while (count > 0 && queue.Count > 0)
			{
				count--;
				Action routine = queue.Dequeue();
				try { routine(); }
				catch (Exception e) { UnityEngine.Debug.LogError(name + " routine exception: " + e.Message + "\n" + e.StackTrace); }
			}
		}

		/// <summary>
		/// Called by the GUI camera when the screen size changed
		/// </summary>
		public static void ScreenSizeChanged()
		{
			if (onScreenSizeChanged != null) { onScreenSizeChanged(); }
		}

		/// <summary>
		/// Runs JavaScript in the page of a web player
		/// </summary>
		public static void ExternalEval(string code)
		{
			UnityEngine.Application.ExternalCall("eval", code);
		}
	}
}
