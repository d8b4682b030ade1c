using System;
using LanteTra.Develop;
using LanteTra.Net;
using LanteTra.UI;
using UnityEngine;

namespace LanteTra
{
	// Application's part that starts, drives and stops the framework's managers and the environments
	public static partial class Application
	{
		/// <summary>
		/// Called by Initialization: the developer's console and the GUI camera at the screen's size
		/// </summary>
		public static void InitApplication()
		{
			DevTools.Init();
			CameraGUI.Init();
			CameraGUI.Update(new Vector2(Screen.width, Screen.height));
		}

		static partial void UpdateManagers(float deltaTime)
		{
			// Sent every frame so a screen resize reaches the GUI camera.
			if (CameraGUI.current != null) { CameraGUI.Update(new Vector2(Screen.width, Screen.height)); }
			RequestManager.Update();
			Timer.Update();
			Environment.UpdateCicle();
			DevTools.Update(deltaTime);
		}

		public static void SetFocusState(bool state)
		{
			SoundManager.SetApplicaionFocusState(state);
		}

		/// <summary>
		/// After this frame: tells the listeners, removes the environments and the managers,
		/// calls prepared and starts the game again from Initialization
		/// </summary>
		public static void PrepareToRestert(Action prepared)
		{
			ExecuteAfterUpdate(() =>
			{
				// Each listener runs once, then the handlers are cleared for the new start.
				if (onApplicationRestartPreparing != null) { onApplicationRestartPreparing(); }
				onApplicationRestartPreparing = null;
				onScreenSizeChanged = null;
				Environment.RemoveManager();
				MusicManager.RemoveManager();
				SoundManager.ReleaseSharedListener();
				CameraGUI.Reset();
				Font.UnloadAllFonts();
				prepared();
				Environment.PushEnvironment(new DB.Environments.Initialization());
			});
		}

		public static void Close()
		{
			// Fully qualified because this class is also named Application. Unity ignores Quit in
			// the editor.
			UnityEngine.Application.Quit();
		}
	}
}
