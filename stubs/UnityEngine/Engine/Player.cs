// Stand-in for the Unity engine: Player, the frame loop that Unity's player runs; the host and tests call it.
// One frame: input and time advance, Start for new scripts, Update, LateUpdate, destroyed objects go,
// cameras render (OnPreCull, OnPreRender, OnPostRender, OnRenderImage), then the input's one-frame states clear.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		internal static bool inFrame;

		// the time a frame is given when the caller names none
		public const float defaultDeltaTime = 1f / 30f;

		// runs one frame of deltaTime seconds (unscaled; Time.timeScale scales it)
		public static void Frame(float deltaTime)
		{
			if (inFrame) throw new InvalidOperationException("A frame is already running.");
			inFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Input.BeginFrame();
				foreach (MonoBehaviour m in Live())
				{
					if (m.started || !m.isActiveAndEnabled) continue;
					m.started = true;
					Messages.Send(m, "Start");
				}
				foreach (MonoBehaviour m in Live())
				{
					if (m.started && m.isActiveAndEnabled) Messages.Send(m, "Update");
				}
				// an enabled Animator runs its inverse kinematics pass (layer 0) on its object's scripts
				foreach (MonoBehaviour m in Live())
				{
					if (!m.started || !m.isActiveAndEnabled) continue;
					Animator animator = m.GetComponent<Animator>();
					if ((object)animator != null && animator.isActiveAndEnabled) Messages.Send(m, "OnAnimatorIK", 0);
				}
				foreach (MonoBehaviour m in Live())
				{
					if (m.started && m.isActiveAndEnabled) Messages.Send(m, "LateUpdate");
				}
				Object.DestroyPending();
				Camera.RenderAll();
				Object.DestroyPending();
			}
			finally
			{
				inFrame = false;
				Input.EndFrame();
			}
		}

		// the application gains (true) or loses (false) the focus: OnApplicationFocus to every live script
		public static void Focus(bool hasFocus)
		{
			foreach (MonoBehaviour m in Live())
			{
				if (m.isActiveAndEnabled) Messages.Send(m, "OnApplicationFocus", hasFocus);
			}
		}

		// the application is paused (true) or resumed (false): OnApplicationPause to every live script
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour m in Live())
			{
				if (m.isActiveAndEnabled) Messages.Send(m, "OnApplicationPause", paused);
			}
		}

		// the application ends: OnApplicationQuit to every live script, then PlayerPrefs are saved
		public static void Quit()
		{
			foreach (MonoBehaviour m in Live())
			{
				if (m.isActiveAndEnabled) Messages.Send(m, "OnApplicationQuit");
			}
			PlayerPrefs.Save();
		}

		// destroys every game object of the scene, as when a scene is unloaded; a clean start for tests
		public static void Reset()
		{
			foreach (GameObject go in GameObject.scene.ToArray())
			{
				if (!go.destroyed && (object)go.transform.parent == null) go.DestroyNow();
			}
			Object.DestroyPending();
			Application.quitRequested = false;
			Input.Clear();
		}

		private static MonoBehaviour[] Live()
		{
			return MonoBehaviour.all.ToArray();
		}
	}

	// sends a script the messages its class defines, found by name as Unity does (any access level)
	internal static class Messages
	{
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// the method of this name taking the message's arguments (or none), from the class up to MonoBehaviour
		internal static MethodInfo Find(Type type, string message, int argumentCount)
		{
			Dictionary<string, MethodInfo> methods;
			if (!cache.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				cache[type] = methods;
			}
			string key = message + "/" + argumentCount;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name != message || mi.IsGenericMethod) continue;
						int n = mi.GetParameters().Length;
						if (n == argumentCount) method = mi;
						else if (n == 0 && method == null) method = mi;
					}
				}
				methods[key] = method;
			}
			return method;
		}

		internal static bool Defines(MonoBehaviour target, string message, int argumentCount)
		{
			return Find(target.GetType(), message, argumentCount) != null;
		}

		// a camera renders: its object's scripts get the camera messages their classes define
		internal static void Render(Camera camera)
		{
			MonoBehaviour[] scripts = camera.gameObject.GetComponents<MonoBehaviour>();
			foreach (string message in new string[] { "OnPreCull", "OnPreRender", "OnPostRender" })
			{
				foreach (MonoBehaviour m in scripts)
				{
					if (m.isActiveAndEnabled) Send(m, message);
				}
			}
			foreach (MonoBehaviour m in scripts)
			{
				if (!m.isActiveAndEnabled || !Defines(m, "OnRenderImage", 2)) continue;
				RenderTexture source = RenderTexture.GetTemporary(camera.pixelWidth, camera.pixelHeight);
				Send(m, "OnRenderImage", source, camera.targetTexture);
				RenderTexture.ReleaseTemporary(source);
			}
		}

		// an exception in a script is logged and the frame goes on, as in Unity
		internal static void Send(MonoBehaviour target, string message, params object[] args)
		{
			MethodInfo method = Find(target.GetType(), message, args.Length);
			if (method == null) return;
			object[] pass = method.GetParameters().Length == 0 ? null : args;
			try
			{
				method.Invoke(target, pass);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}
}
