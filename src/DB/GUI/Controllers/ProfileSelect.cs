/*
 * Lets the player choose between Google Play and local sign-in, then loads the profile and opens
 * the garage. Each button first locks the bottom panel with a translucent overlay carrying a
 * status label, then starts authentication. The result handler either unlocks the panel, shows a
 * retry dialog (Google only), or activates the profile. Profile activation reports progress
 * through "status" and "loaded" messages. A successful load raises the begin-game event and,
 * unless it is canceled, loads the garage with a preloader that lingers briefly on the new screen.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.GUI.Popup;
using LanteTra.Develop;
using DB.Environments;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Controllers
{
	public class ProfileSelect : LanteTra.UI.GUI
	{
		private DB.Environments.ProfileSelect selectEnv;
		private Preloader preloader;

		public ProfileSelect(DB.Environments.ProfileSelect environment) : base(environment)
		{
			selectEnv = environment;
			Atlas atlas = Atlas.Get("profileSelect");
			Element element = new LanteTra.UI.TexturedRect().SetSprite(atlas["top.holder"], SpriteSetMode.textureOnly).Style("width:100%;height:0.1067sh;z-index:10;").AppendToRoot();
			element = new LanteTra.UI.TexturedRect().SetSprite(atlas["top.icon"], SpriteSetMode.textureAndSize).Style("left:0.0182sh;middle:0px;").AppendTo(element);
			element = new LanteTra.UI.Label(new ScreenHeight(0.05f), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("profileSelect.chooseMethod")).Style("width:100%;height:0.05sh;bottom:0.18sh;").AppendToRoot();
			element = new LanteTra.UI.Panel(new ScreenHeight(0.0197f)).SetSprite(atlas["bottom.back"], new Unit( 15f )).Style("width:100%;height:0.1684sh;bottom:0px;").AppendToRoot();
			new GooglePlaySeriveButton(new System.Action(this.AndroidAuth)).Style("top:0.0236sh;center:-0.25sh;").AppendTo(element);
			new LocalSaveButton(new System.Action(this.LocalAuth)).Style("top:0.0236sh;center:0.25sh;").AppendTo(element);
			new LanteTra.UI.Label(new ScreenHeight(0.035f), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("profileSelect.method.warning")).Style("width:100%;height:0.052sh;bottom:0.0sh;z-index:13;color:#aaa;").AppendToRoot();
			// The overlay sits above the buttons (z-index 25) and starts hidden. Its fully
			// transparent color is animated to dark grey when locking.
			this.panelLocker = new LanteTra.UI.TexturedRect().Style("width:100%;height:0.1684sh;bottom:0px;z-index:25;color:#7770;").AppendToRoot().Hide();
			this.statusLabel = new LanteTra.UI.Label(new ScreenHeight(0.05f), TextAlign.center, TextVAlign.top).Style("width:100%;height:0.05sh;bottom:0.065sh;").AppendTo(this.panelLocker) as LanteTra.UI.Label;
		}

		public void LockControll()
		{
			// realVisible guards stop a second lock or unlock from restarting the animation.
			if (panelLocker.realVisible)
				return;

			panelLocker.Show().Animate(0.15f, new Animations.Color(0.25f, 0.25f, 0.25f, 0.75f));
		}

		public void UnLockControll()
		{
			if (!panelLocker.realVisible)
				return;

			panelLocker.FadeOut(0.15f, null);
		}

		private void LocalAuth()
		{
			LockControll();
			AuthenticationManager.Local_Auth(LocalAuthResult);
		}

		private void LocalAuthResult(AuthResult result)
		{
			Debug.Log("local auth result!");
			// Method none means no profile was obtained, so controls are unlocked for another try.
			if (result.method == AuthType.none)
			{
				UnLockControll();
				return;
			}
			ProfileMeneger.ActivateProfile(result, delegate (string message, object param)
			{
				switch (message)
				{
					case "status": statusLabel.SetText(param.ToString()); break;
					case "loaded":
						// On a failed load the panel stays locked and only the status text
						// changes.
						if (param.ToString() == "failed")
						{
							DevTools.Report("Profile loading failed", string.Empty, ReportLevel.warning);
							Metrics.LogEvent("CRITICAL", new MetricEventParam("profile", "loadFail"));
							statusLabel.SetText(Localization.GetString("startWindow.profileLoadFail")); break;
						}
						preloader = new Preloader(PreloaderType.game);
						Events.Common_BeginGame common_BeginGame = Events.Manager.BeginGame();
						if (!common_BeginGame.canceled)
						{
							statusLabel.SetText(Localization.GetString("startWindow.garagePrepare"));
							DB.Environments.OwnerGarage.LoadGarage(delegate (DB.Environments.OwnerGarage garage)
							{
								garage.gui.rootNode.Append(preloader);
								// The preloader is moved onto the garage's root and removed 1.5
								// seconds later, covering the garage's first moments.
								new Timer(1.5f, new System.Action(preloader.Remove), "OwnerGarage.LoadGarage", false);
							});
						}
						break;
				}
			});
		}

		private void AndroidAuth()
		{
			LockControll();
			AuthenticationManager.GooglePlay_Auth(new AuthenticationManager.AuthCallback(this.GooglePlayAuthResult));
			statusLabel.SetText(Localization.GetString("startWindow.auth"));
		}

		private void GooglePlayAuthResult(AuthResult result)
		{
			if (result.method == AuthType.none)
			{
				// If the platform cannot run Google Play services, a different dialog is shown and
				// no retry is offered.
				if (!GooglePlayGames.OurUtils.PlatformUtils.Supported)
				{
					Metrics.LogEvent("issue", new MetricEventParam("GPS unavailable"));
					new GPS_Unavailable(delegate { UnLockControll(); });
					return;
				}
				Metrics.LogEvent("authentification", new MetricEventParam("google", "fail"));
				new GPS_Auth_Failed(delegate
				{
					// The retry counter grows for the whole life of this screen and is sent with
					// each retry metric.
					androidAuthRetryCount++;
					Metrics.LogEvent("authentification", new MetricEventParam("google", new MetricEventParam("retry", androidAuthRetryCount)));
					AndroidAuth();
				}, delegate
				{
					UnLockControll();
				});
				return;
			}

			ProfileMeneger.ActivateProfile(result, delegate (string message, object param)
			{
				switch (message)
				{
					case "status": statusLabel.SetText(param.ToString()); break;
					case "loaded":
						if (param.ToString() == "failed")
						{
							DevTools.Report("Profile loading failed", string.Empty, ReportLevel.warning);
							Metrics.LogEvent("CRITICAL", new MetricEventParam("profile", "loadFail"));
							statusLabel.SetText(Localization.GetString("startWindow.profileLoadFail")); break;
						}
						DevTools.Report("Profile loading success", string.Empty, ReportLevel.warning);
						preloader = new Preloader(PreloaderType.game);
						preloader.SetStatusText(Localization.GetString("startWindow.garagePrepare"));
						Events.Common_BeginGame common_BeginGame = Events.Manager.BeginGame();
						if (!common_BeginGame.canceled)
						{
							statusLabel.SetText(Localization.GetString("startWindow.garagePrepare"));
							DB.Environments.OwnerGarage.LoadGarage(delegate (DB.Environments.OwnerGarage garage)
							{
								garage.gui.rootNode.Append(preloader);
								new Timer(1.5f, new System.Action(preloader.Remove), "OwnerGarage.LoadGarage", false);
							});
						}
						break;
				}
			});
		}

		public override void Remove()
		{
			// If Remove runs before a garage load finishes, the preloader is cut so it does not
			// outlive this screen.
			preloader?.Cut();
			base.Remove();
		}

		private Element panelLocker;
		private Label statusLabel;
		private int androidAuthRetryCount;
	}
}
