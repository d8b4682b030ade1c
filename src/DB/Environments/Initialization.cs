/*
 * Boots the game. The constructor sets screen, frame-rate and network defaults, starts metrics and
 * ads, builds the base GUI and settles on a UI language. Once a language is known,
 * LocalizationInited loads fonts and texts, shows a preloader, and starts silent sign-in and the
 * asset cache check side by side. Download progress drives two bars; on success the shared bundle,
 * music and sounds load in a chain of callbacks and timers that ends in CheckAutentification. The
 * authState and initActionComplited flags let whichever of sign-in or loading finishes last call
 * EndAutentification, which opens the garage with an activated profile or the profile-select
 * screen, and hands the preloader to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.Net;
using LanteTra.Develop;

using DB.Cars;
using DB.GUI;
using DB.Progress;
using DB.Physic.Car;
using DB.Progress.MetaData;

using DB.Events;


namespace DB.Environments
{
	public class Initialization : LanteTra.Environment
	{
		/// <summary>
		/// Outlives this environment: EndAutentification and the garage path append it to the next
		/// environment's GUI and remove it 1.5 s later.
		/// </summary>
		private Preloader preloader;
		private Element downloadProgressHolder;
		private Element progressTotal;
		private Element progressCurrent;
		private Label progressLabel;
		/// <summary>
		/// Set on the first progress callback so the upgrade-check text is cleared once, not on
		/// every update.
		/// </summary>
		private bool statusUpdated;
		/// <summary>
		/// Set when the check completes; after that any late progress or completion callback
		/// returns at once, so the completion work runs only once.
		/// </summary>
		private bool downloadSkiped;
		/// <summary>
		/// Stays inProgress from TrySilentAuthentification until its callback sets success or
		/// failed, depending on whether a sign-in method was returned.
		/// </summary>
		private AuthentificationState authState;
		private AuthResult authentificationResult;
		/// <summary>
		/// Set only when loading finished while sign-in was still pending; the sign-in callback
		/// then finishes the flow itself.
		/// </summary>
		private bool initActionComplited;
		/// <summary>
		/// Set just before the preloader is handed to another environment, so Remove calls
		/// preloader.Cut() before base removal.
		/// </summary>
		private bool needCutPreloader;
		private Routine routine = Routine.idle;
		/// <summary>
		/// Seconds accumulated by Update; AuthenticationSuccess resets it to zero.
		/// </summary>
		private float routineProgress;
		private int authRetryCount;

		private string[] testersID = new string[]{"Dummy_0","g00000000000000000001","g00000000000000000002","g00000000000000000003"};

		public Initialization()
		{

            ApplicationBaseInit();

			Init3rdPersomLibraries();

			InitBaseUI();

			// Runs last: it may call LocalizationInited directly, and its CreatePreloader needs
			// the GUI and the shared atlas set up in InitBaseUI.
			CheckApplicationLocalization();
		}

		private void ApplicationBaseInit()
		{
			// Auto-rotation is limited to the two landscape orientations; both portrait
			// orientations are turned off.
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			// Unity measures this in seconds, so the screen may sleep after 240 s without input.
			Screen.sleepTimeout = 240;
			
			UnityEngine.Application.targetFrameRate = 40;
			// With vSyncCount at 0, Unity honours targetFrameRate, so frames are capped at 40 per
			// second.
			QualitySettings.vSyncCount = 0;

			QualitySettings.pixelLightCount = 0;
			
			RequestManager.assetBoundlePrefix = "android_v21/";
			
			// The tap zone scales with screen height: a 1080 px screen gives 21.6. The handler
			// below recomputes it whenever the screen size changes, such as after rotation.
			LanteTra.UI.GUI.tapZoneSize = Screen.height * 0.02f;
			
			LanteTra.Application.onScreenSizeChanged += () =>
			{
				LanteTra.UI.GUI.tapZoneSize = Screen.height * 0.02f;
			};

			RequestManager.staticServers = new string[] { "http://cdn.game.example" };

			LanteTra.Application.InitApplication();

			DB.Events.Manager.Init();
		}
		
		private void Init3rdPersomLibraries()
		{
			Metrics.Init();
			string advertisementID = "YOUR_UNITY_ADS_GAME_ID";

			// Ads are initialised only on supported platforms and only if not already initialised.
			if (UnityEngine.Advertisements.Advertisement.isSupported && 
				!UnityEngine.Advertisements.Advertisement.isInitialized)
			{
				UnityEngine.Advertisements.Advertisement.Initialize (advertisementID);
			}
		}
		
		private void InitBaseUI()
		{
			gui = new LanteTra.UI.GUI(this);

			LanteTra.UI.GUI.active = gui;
			LanteTra.UI.Font.AddPixelCorrectFont("System", Resources.Load<Texture>("font/common/System"), Resources.Load<TextAsset>("font/common/System").text, FontRenderMode.destantionField);
			LanteTra.UI.Font.SetDefault(LanteTra.UI.Font.Get("System"));
			
			// The shared atlas locked here supplies the progress-bar sprites that CreatePreloader
			// reads with Atlas.Get("shared").
			Atlas.LockTemporary("texture/gui/atlas/shared/", "shared");
			Atlas.LockTemporary("texture/gui/atlas/hexoMenu/", "hexoMenu");
		}
		
		private void CheckApplicationLocalization()
		{
			// "??" is returned when nothing is stored. It matches none of the four supported
			// codes, so control falls through to the system-language check.
			string lang = UnityEngine.PlayerPrefs.GetString("language", "??");

			switch(lang)
			{
			case "en":
			case "ru":
			case "fr":
			case "es":
				LocalizationInited(lang);
				break;

			default:
				
				// Example: with nothing stored and a French system, "fr" is saved and used, so the
				// next start takes the first branch.
				SystemLanguage sysLang = UnityEngine.Application.systemLanguage;

				switch(sysLang)
				{
				case SystemLanguage.English:
					UnityEngine.PlayerPrefs.SetString("language", "en");
					LocalizationInited("en");
					break;
				case SystemLanguage.French:
					UnityEngine.PlayerPrefs.SetString("language", "fr");
					LocalizationInited("fr");
					break;
				case SystemLanguage.Russian:
					UnityEngine.PlayerPrefs.SetString("language", "ru");
					LocalizationInited("ru");
					break;
				case SystemLanguage.Spanish:
					UnityEngine.PlayerPrefs.SetString("language", "es");
					LocalizationInited("es");
					break;
				default:
					// Unsupported system languages are logged and the player picks one;
					// LanguageSelect receives LocalizationInited as its callback.
					Metrics.LogEvent("language", new MetricEventParam("noTranslated", sysLang.ToString()));
					new DB.GUI.LanguageSelect(LocalizationInited, false);
					break;
				}

				break;
			}


		}
		
		private void LocalizationInited(string language)
		{
			
			// Three pixel-correct fonts are registered, and Default replaces the System font set
			// in InitBaseUI as the default.
			LanteTra.UI.Font.AddPixelCorrectFont("Default", (UnityEngine.Texture)UnityEngine.Resources.Load("font/Default_Europian", typeof(UnityEngine.Texture)), (UnityEngine.Resources.Load("font/Default_Europian", typeof(UnityEngine.TextAsset)) as TextAsset).text, LanteTra.UI.FontRenderMode.destantionField);
			LanteTra.UI.Font.AddPixelCorrectFont("EuropeDemiC", (UnityEngine.Texture)UnityEngine.Resources.Load("font/EuropeDemiC_50", typeof(UnityEngine.Texture)), (UnityEngine.Resources.Load("font/EuropeDemiC_50", typeof(UnityEngine.TextAsset)) as TextAsset).text, LanteTra.UI.FontRenderMode.destantionField);
			LanteTra.UI.Font.AddPixelCorrectFont("ARubica", (UnityEngine.Texture)UnityEngine.Resources.Load("font/aRubicaBold_64", typeof(UnityEngine.Texture)), (UnityEngine.Resources.Load("font/aRubicaBold_64", typeof(UnityEngine.TextAsset)) as TextAsset).text, LanteTra.UI.FontRenderMode.destantionField);
			
			LanteTra.UI.Font.SetDefault(LanteTra.UI.Font.Get("Default"));
			
			BundleManager.Init();
			LanteTra.UI.MusicManager.Init();
			
			string lang = language;
			// Example: "ru" parses texts from local/ru/gui/.
			string path = "local/" + lang + "/gui/";
			LanteTra.Localization.ParceResourceFolder(lang, path);
			
			SoundManager.CreateSharedListener();
			DB.GUI.Helpers.InitSounds();

			CreatePreloader();
			
			// Silent sign-in starts before the cache check so both run at the same time;
			// CheckAutentification later joins the two.
			TrySilentAuthentification();
			
			ChachChecker.Init();
			ChachChecker.SetTag("local_" + LanteTra.Localization.prefix);
			// DownloadUpdating receives progress updates and DownloadComplited the final result.
			ChachChecker.BeginCheck("config/assetsList", DownloadUpdating, DownloadComplited);
		}

		private void CreatePreloader()
		{
			Paint.PrepareShaders ();
			
			preloader = new Preloader(PreloaderType.game);
			// The upgrade-check text shows until the first progress callback clears it.
			preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.upgradeCheck"));

			Element downloadProgressHolder = new LanteTra.UI.Rect().Style("width:1sh;height:0.25sh;color:#fff1;center:0px;bottom:0.1sh;");
			this.downloadProgressHolder = downloadProgressHolder;
			
			Atlas shared = Atlas.Get("shared");

			// Each bar is a back sprite holding a completed sprite whose width DownloadUpdating
			// sets as a percent. The total bar sits at top 0 and the current-file bar at 0.05sh.
			Element newHolder = new StretchHorizontal(new Unit(0.0078f, SUnit.screenHeight)).SetSprite(shared["progress.back"], new Unit(6f)).Style("width:1sh;color:#fff8;center:0px;top:0.0sh;").AppendTo(downloadProgressHolder);
			progressTotal = new StretchHorizontal(new Unit(0.0078f, SUnit.screenHeight)).SetSprite(shared["progress.complited"], new Unit(6f)).Style("left:0px;top:0px;").AppendTo(newHolder);

			newHolder = new StretchHorizontal(new Unit(0.0078f, SUnit.screenHeight)).SetSprite(shared["progress.back"], new Unit(6f)).Style("width:1sh;color:#fff8;center:0px;top:0.05sh;").AppendTo(downloadProgressHolder);
			progressCurrent = new StretchHorizontal(new Unit(0.0078f, SUnit.screenHeight)).SetSprite(shared["progress.complited"], new Unit(6f)).Style("left:0px;top:0px;").AppendTo(newHolder);

			preloader.SetObject(downloadProgressHolder);
			
			progressLabel = new Label(new Unit(0.035f, SUnit.screenHeight), LanteTra.UI.TextAlign.left, LanteTra.UI.TextVAlign.top).SetText(string.Empty).Style("width:0.5sh;height:0.05sh;top:0.10sh;").AppendTo(downloadProgressHolder) as Label;

			// Stays hidden until the first progress callback shows it.
			downloadProgressHolder.Hide();
		}

		private void DownloadUpdating(ChachChecker.Status status)
		{
			if (downloadSkiped) return;

			if (!statusUpdated)
			{
				preloader.SetStatusText(string.Empty);
				statusUpdated = true;
			}

			// Widths are percentages of the back bar: 512 of 2048 bytes gives 25 percent.
			progressTotal.width = new Unit((float)status.totalDownoadedBytes / status.totalDownloadNeed * 100f, SUnit.percent);
			progressCurrent.width = new Unit((float)status.currentDownoadedBytes / status.currentDownloadNeed * 100f, SUnit.percent);

			// Byte counts are divided by 1024 before they are formatted into the label.
			progressLabel.SetText (LanteTra.Localization.GetFormatetString("startWindow.downloadProgress", DB.GUI.Helpers.numberFormat, status.totalDownoadedBytes / 1024, status.totalDownloadNeed / 1024));

			downloadProgressHolder.Show();
		}

		private void DownloadComplited(bool success)
		{
			if (downloadSkiped) return;

			// The bars are hidden and the flag is set before the async chain starts, so a repeated
			// completion callback cannot start the chain twice.
			downloadProgressHolder.Hide();
			downloadSkiped = true;

			if (success)
			{
				// Load chain: the shared_assets bundle, then the garage_1 music at volume 0.2,
				// then the shared sound assets after 0.75 s, then CheckAutentification after
				// another 0.75 s. Each step starts only in the previous step's callback.
				BundleManager.LoadBundle("shared_assets", "shared_assets", delegate(BundleDescription asset)
				                           {
					preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.musicPrepare"));
					
					MusicManager.correntVolume = 0.2f;
					MusicManager.Play("garage_1", delegate()
					                  {
						System.Action afterMusic = delegate()
						{
							new LanteTra.Timer(0.75f, delegate()
							                 {
								preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.soundPrepare"));
								LanteTra.CachManager.LoadSoundAsset("shared", delegate()
								                         {
									new LanteTra.Timer(0.75f, CheckAutentification, "DownloadComplited.2");
								});
							}, "DownloadComplited.1");
						};
                                        
						afterMusic();
					});
				}, false);
			}
			else
			{
				// On failure only the message is shown; nothing else in this class continues the
				// flow.
				preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.downloadFailed"));
			}
		}

		private void TrySilentAuthentification()
		{
			authState = AuthentificationState.inProgress;
			AuthenticationManager.BeginSilentAuthentification((result) =>
			                                                  {
				authentificationResult = result;

				// AuthType.none means no sign-in method succeeded, which EndAutentification later
				// routes to profile selection.
				if (result.method == AuthType.none)
				{
					authState = AuthentificationState.failed;
				}
				else
				{
					authState = AuthentificationState.success;
				}

				// If loading already finished and is waiting, this callback completes the flow;
				// otherwise CheckAutentification will.
				if (initActionComplited) 
				{
					EndAutentification();
				}
			});
		}
		
		private void CheckAutentification()
		{
			// Still signing in: the auth message is shown and completion is left to the sign-in
			// callback.
			if (authState == AuthentificationState.inProgress)
			{
				preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.auth"));
				initActionComplited = true;
			}
			else
			{
				EndAutentification();
			}
		}

		private void EndAutentification()
		{
			// A signed-in result activates the profile, which reports progress through
			// ProfilemanagetmessageProcess.
			if (authentificationResult.method != AuthType.none)
			{
				ProfileMeneger.ActivateProfile(authentificationResult, ProfilemanagetmessageProcess);
			}
			else
			{
				// Set before Open, because Open pops the current environment before pushing
				// ProfileSelect, and the preloader is appended to the new GUI only after that.
				needCutPreloader = true;

				ProfileSelect.Open(delegate(ProfileSelect env)
				   {
					env.gui.rootNode.Append(preloader);
					 
					// The preloader stays over the new screen for 1.5 s and is then removed.
					new LanteTra.Timer(1.5f, preloader.Remove, "Initialization.ProfileSelectLoaded");	
				});
			}
		}

		private void ProfilemanagetmessageProcess(string message, object content)
		{
			// Messages other than status and loaded are ignored.
			switch(message)
			{
			case "status":
				preloader.SetStatusText(content.ToString());
				break;
			case "loaded":

				// A failed load is logged as critical and leaves the preloader showing the failure
				// text.
				if (content.ToString() == "failed")
				{
					Metrics.LogEvent("CRITICAL", new MetricEventParam("profile", "loadFail"));
					preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.profileLoadFail"));
				}
				else
				{
					Common_BeginGame BG_result = Manager.BeginGame();
					// If BeginGame reports canceled, nothing further happens here.
					if (!BG_result.canceled)
					{
                        preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.garagePrepare"));
                        needCutPreloader = true;

						// Same handoff as profile selection: the preloader moves to the garage GUI
						// and is removed after 1.5 s.
						OwnerGarage.LoadGarage(delegate(OwnerGarage env) { env.gui.rootNode.Append(preloader); new LanteTra.Timer(1.5f, preloader.Remove, "OwnerGarage.LoadGarage"); } );
					}
				}
				break;
			}
		}
		
		private void AuthenticationSuccess()
		{
            preloader.SetStatusText(LanteTra.Localization.GetString("startWindow.profileLoad"));
			routine = Routine.loadingLocalProfile;

			routineProgress = 0;

			string id  = Social_Controller.localUser.id;
			// The signed-in id is compared with each tester id; a match turns on testing mode,
			// logs it and stops the loop.
			foreach(var testerID in testersID)
			{
				if (id == testerID)
				{
					LanteTra.Application.isTesting = true;
					DevTools.Report("Testing Mode #"+ id, string.Empty, ReportLevel.log);
					break;
				}
			}
		}

		private void GameProgressLoaded(Dictionary<string, object> gameProgress)
		{
		}

		public override void Remove()
		{
			// Cut before base removal only when the preloader was handed to another environment.
			if (needCutPreloader)
			{
				preloader.Cut();
			}
			base.Remove();
		}

		public override void Update() 
		{
			base.Update();

			// Counts up every frame, whatever the current routine.
			routineProgress += Time.deltaTime;
		}

		private void Function()
		{
			
		}

		private enum AuthentificationState
		{
			inProgress, success, failed
		}

		private enum Routine
		{
			idle,
			loadingLocalProfile
		}
	}
}
