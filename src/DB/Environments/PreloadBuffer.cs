/*
 * Acts as a placeholder environment with a bare GUI and a game preloader. It creates the shared
 * sound listener while active and releases it on deactivation; with sharedPreloader set, Remove
 * cuts the preloader before base removal.
 */
using System;
using LanteTra.UI;
using UnityEngine;

namespace DB.Environments
{
	public class PreloadBuffer : LanteTra.Environment
	{
		public GUI.Preloader preloader;
		bool sharedPreloader;

		public PreloadBuffer(bool sharedPreloader)
		{
			gui = new LanteTra.UI.GUI(this);

			preloader = new DB.GUI.Preloader(DB.GUI.PreloaderType.game);
			this.sharedPreloader = sharedPreloader;
		}

		public override void Activation()
		{
			base.Activation();

			LanteTra.UI.SoundManager.CreateSharedListener();
		}

		public override void Deactivation()
		{
			base.Deactivation();

			LanteTra.UI.SoundManager.ReleaseSharedListener();
		}

		public override void Remove()
		{
			if (sharedPreloader)
			{
				preloader.Cut();
			}
			base.Remove();
		}
	}
}
