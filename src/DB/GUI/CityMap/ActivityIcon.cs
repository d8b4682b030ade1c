/*
 * Builds three kinds of city-map markers, each derived from ActivitiIcon: a ladder marker with a
 * step progress bar, a random-race marker whose icon and title follow the race type, and a
 * localized under-construction picture. The ladder and random markers subscribe to event-manager
 * events in their constructors and unsubscribe in Remove, so Remove must run or the handlers keep
 * firing on a discarded marker. A step or race completion event only records state: the new
 * activity, target values and flags. The visible animation plays later, when the map environment
 * reports activation. Each SetIconAlpha override passes one alpha to its own child elements, so
 * the base class can fade the whole marker.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.CityMap
{
	/// <summary>
	/// Иконка лестницы на карте
	/// </summary>
	public class LadderActivityIcon : ActivitiIcon
	{
		/// <summary>
		/// Update advances only fadeComplited; idle does nothing.
		/// </summary>
		private enum Routine {idle, fadeComplited}
		/// <summary>
		/// The three curves are shared by every ladder marker, parsed once in the static
		/// constructor and evaluated with routineProgress in the range 0 to 1.
		/// </summary>
		private static AnimationCurve complitedLabelScale;
		private static AnimationCurve complitedAngle;
		private static AnimationCurve complitedAlpha;
		/// <summary>
		/// Normalized progress of fadeComplited, clamped to 1 when the routine ends.
		/// </summary>
		private float routineProgress;
		private Routine currentRoutine;
		#region Элементы окна
		private TexturedRect pin;
		private TexturedRect icon;
		private TexturedRect background;
		private TexturedRect backgroundGlow;
		private TexturedRect progressBack;
		private TexturedRect progressBar;
		private TexturedRect iconGlow;
		private Rect progressFront;
		private Label label;
		private StretchHorizontal delta;
		#endregion
		private Activty.Region region;
		private Activty.Activity_Ladder ladderActivity;
		private bool complited;
		private Rect complitedLabel;
		/// <summary>
		/// Records which tint mode progressBar is in, so Render_Tint is called only when the mode
		/// actually has to switch.
		/// </summary>
		private bool progressAlphaMode;
		/// <summary>
		/// Target width, as a percent of progressBack, applied to progressFront once the delta
		/// segment has faded in.
		/// </summary>
		private float newProressWidth;
		/// <summary>
		/// Set by the step event and consumed on the next map activation, so the animation plays
		/// while the map is visible.
		/// </summary>
		private bool needPlayAnimation;

		static LadderActivityIcon()
		{
			complitedLabelScale = LanteTra.Tools.Unity.Common.CurveDeserealize("0.003156403:1.910411:-1.27056:-1.27056;0.821882:1.002011:0.6101797:0.6101797;1:1:-0.7987335:-0.7987335");
			complitedAngle = LanteTra.Tools.Unity.Common.CurveDeserealize("0.4:0:1.217267:1.217267;1:1.55:3.542591:3.542591");
			complitedAlpha = LanteTra.Tools.Unity.Common.CurveDeserealize("0.65:1:-0.02745144:-0.02745144;1:0:-8.086101:-8.086101");
		}

		/// <summary>
		/// For a ladder that is already complete, only the label and the completion badge are built
		/// before the early return. Pin, background, progress elements and icon then stay null, and
		/// no events are subscribed.
		/// </summary>
		public LadderActivityIcon(Activty.Region region, Activty.Activity_Ladder activity) : base(activity)
		{
			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.9f);
			iconPerspectiveAnglesKoef = new Vector2(0.35f, 0.6f);
			Style("width:0.2368sh;height:0.294sh;top:0.08sh;right:0px;");
			this.ladderActivity = activity;
			this.region = region;
			Atlas atlas = Environments.MapViewNew.mapAtlas;
			label = new Label(new Unit(0.047f, SUnit.screenHeight), TextAlign.center, TextVAlign.top);
			label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1, 0.31f), 0.1f, 0.33f).SetColorFilling(Color.white, new Color(0.55F, 0.75F, 0.98F), FontColorFilling.verticalGradient).Style("width:100%;height:0.045sh;bottom:0.253sh;").AppendTo(this);
			SetRaceName(Localization.GetString("activity.raceType.ladder"));
			if(activity.complited)
			{
				complitedLabel = new Rect().Style("center:0px;bottom:0.17sh;z-index:15;").AppendTo(this).Append(new TexturedRect().SetSprite(Environments.MapViewNew.mapAtlas["activity.complited." + Localization.prefix], SpriteSetMode.textureAndSize).Style("middle:0px;center:0px;").DesableCroping()) as Rect;
				this.complited = true;
				blockStandartBehavior = true;
				return;
			}
			pin = new TexturedRect().SetSprite(atlas["activity.pin"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0px;").AppendTo(this) as TexturedRect;
			background = new TexturedRect().SetSprite(atlas["activity.background"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0.08sh;").AppendTo(this) as TexturedRect;
			backgroundGlow = new TexturedRect().SetSprite(atlas["activity.background.glow"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0.08sh;z-index:5;").Hide().AppendTo(this) as TexturedRect;

			progressBack = new TexturedRect().SetSprite(atlas["ladder.progress.back"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0.23sh;").AppendTo(this) as TexturedRect;
			// progressFront acts as a clip whose percent width shows the finished steps;
			// progressBar sits inside it.
			progressFront = new Rect().Style("height:100%;").AppendTo(progressBack) as Rect;
			// The bar starts white with zero alpha in overlay tint mode, so it shows nothing until
			// the animation raises its alpha to flash it.
			progressBar = new TexturedRect().SetSprite(atlas["ladder.progress.front"], SpriteSetMode.textureAndSize).Style("color:#fff0;tint:overlay;").AppendTo(progressFront) as TexturedRect;
			SetIcon("activity.icon.ladder");
			iconGlow = new TexturedRect().SetSprite(atlas["activity.icon.ladder.glow"], SpriteSetMode.textureAndSize).Style("center:0px;middle:0px;z-index:10;").Hide().AppendTo(background) as TexturedRect;
			// delta marks the segment just finished; it stays hidden until the animation, and
			// LadderStepComplited positions it.
			delta = (new StretchHorizontal(new Unit(0.0144f, SUnit.screenHeight)).SetSprite(atlas["ladder.progress.delta"], new Unit(11f)).Style("middle:0px;z-index:10;width:20px;pixel-correction:0,-0.0118,0,-0.0118#sh;").SetOuter(true).AppendTo(progressBack).Hide()) as StretchHorizontal;
			PrepareToPerspective();
			DB.Events.Manager.onLadderStepComplited += LadderStepComplited;
			// Shows the steps finished before the current one: currentStep 3 of totalLength 5
			// gives 100 * 2 / 5 = 40%.
			progressFront.width = new Unit(100f * (float)(ladderActivity.currentStep - 1) / (float)ladderActivity.totalLength, SUnit.percent);
			DB.Events.Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
		}

		/// <summary>
		/// A marker that was complete from the start holds only the label and badge, so it returns
		/// before touching the null elements. Below full alpha the bar switches to multiply tint so
		/// it fades with the rest. At full alpha it goes back to overlay with zero alpha, its
		/// resting state.
		/// </summary>
		public override void SetIconAlpha(float alpha)
		{
			if(removed) return;
			base.SetIconAlpha(alpha);
			Color c = new Color(1f, 1f, 1f, alpha);
			label.color = c;
			label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1, 0.31f * alpha), 0.1f, 0.33f);
			if(complitedLabel != null)
			{
				complitedLabel.color = c;
				return;
			}
			background.color = c;
			pin.color = c;
			icon.color = c;
			progressBack.color = c;

			if(alpha < 1)
			{
				if(!progressAlphaMode)
				{
					progressAlphaMode = true;
					progressBar.Render_Tint(RMode_TintColor.multiplay);
				}
				progressBar.color = new Color(1f, 1f, 1f, alpha);
			}else
			{
				if(progressAlphaMode)
				{
					progressAlphaMode = false;
					progressBar.Render_Tint(RMode_TintColor.overlay);
				}
				progressBar.color = new Color(1f, 1f, 1f, 0f);
			}
		}

		public override void SetHighlightMark ()
		{
			base.SetHighlightMark();
			// The highlight reuses the glow sprite at the same position as backgroundGlow.
			highlightingRect = new TexturedRect().SetSprite(Environments.MapViewNew.mapAtlas["activity.background.glow"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0.08sh;z-index:5;").AppendTo(this) as TexturedRect;
		}

		/// <summary>
		/// Only activation of the map view starts a pending animation, so a step finished while the
		/// map was inactive plays when the map returns.
		/// </summary>
		void Manager_onEnvironmentStateChanged (DB.Events.Environment_StateChanged evnt)
		{
			if(evnt.environment is DB.Environments.MapViewNew)
			{
				if(evnt.state == LanteTra.Environment_State.activation)
				{
					if(needPlayAnimation)
						UpdateIconAnimation();
				}
			}
		}

		/// <summary>
		/// After a 1.2 s delay, delta and both glows fade in over 0.3 s, and progressFront widens
		/// once the delta fade completes. The bar's alpha rises to 1 over 0.4 s, the glows fade
		/// out, and then the bar's alpha drops back to 0 over 0.3 s. If the ladder is now complete,
		/// a second timer starts the completion routine 1.1 s later. Both timers check removed
		/// because the marker can be removed while they are pending.
		/// </summary>
		void UpdateIconAnimation()
		{
			needPlayAnimation = false;
			new Timer(1.2f, () =>
			           {
							if(removed)
								return;

							delta.FadeIn(0.3f, () => 
							             {
											progressFront.width = new Unit(newProressWidth, SUnit.percent);
							             });
							iconGlow.FadeIn(0.3f);
							backgroundGlow.FadeIn(0.3f);
							progressBar.Animate(0.4f, () => 
							                    {
													delta.FadeOut(0.3f);
													iconGlow.FadeOut(0.3f);
													backgroundGlow.FadeOut(0.3f);
							                    }, new LanteTra.UI.Animations.Color(1f, 1f, 1f, 1f))
							.Animate(0.3f, new LanteTra.UI.Animations.Color(1f, 1f, 1f, 0f));
							if(complited)
								new Timer(1.1f, () => 
				          		 {
									if(removed)
										return;
									currentRoutine = Routine.fadeComplited;
									routineProgress = 0;
									// The label is taken out of perspective before Update starts
									// rotating the marker.
									label.RemoveParspective();
									complitedLabel = new Rect().Style("center:0px;bottom:0.17sh;z-index:15;").AppendTo(this).Append(new TexturedRect().SetSprite(Environments.MapViewNew.mapAtlas["activity.complited." + Localization.prefix], SpriteSetMode.textureAndSize).Style("middle:0px;center:0px;").DesableCroping()) as Rect;
									// Multiply tint with white lets the bar's alpha follow the
									// fade that Update applies.
									progressBar.Render_Tint(RMode_TintColor.multiplay).color = Color.white;
			            		}, "LadderActivityIcon.UpdateIconAnimation_N2");
				}, "LadderActivityIcon.UpdateIconAnimation_N1");
			
		}

		/// <summary>
		/// evnt.complited is the step just finished and evnt.next is the activity that follows it.
		/// With complited.currentStep 3 and totalLength 5, the target width is 60%, delta is 20%
		/// wide and starts at 40%, so it covers the 40–60% segment.
		/// </summary>
		void LadderStepComplited (DB.Events.Region_LadderStep_Complited evnt)
		{
			if(complited)
				return;
			if(evnt.region == region)
			{
				needPlayAnimation = true;
				this.activity = evnt.next;
				this.ladderActivity = evnt.next;
				if(ladderActivity.complited)
				{
					this.complited = true;
					blockStandartBehavior = true;
				}
				newProressWidth = 100f * ((float)evnt.complited.currentStep / (float)evnt.complited.totalLength);
				delta.width = new Unit(100f / evnt.complited.totalLength, SUnit.percent);
				delta.left = new Unit(100f * ((float)(evnt.complited.currentStep - 1) / (float)evnt.complited.totalLength), SUnit.percent);
			}
		}

		public override void TapAction ()
		{
			base.TapAction();
			// A completed ladder opens no race window.
			if(complited || ladderActivity == null)
				return;
			new BeginLadderRaceWindow(region, ladderActivity);
		}

		protected void SetRaceName(string name)
		{
			label.SetText(name);
		}

		protected void SetIcon(string iconName)
		{
			Atlas atlas = Environments.MapViewNew.mapAtlas;
			// Creates a new icon element on each call and appends it to background, so background
			// must already exist.
			icon = new TexturedRect().SetSprite(atlas[iconName], SpriteSetMode.textureAndSize).Style("center:0px;middle:0px;").AppendTo(background) as TexturedRect;
		}

		/// <summary>
		/// When routineProgress reaches 1 it is clamped, the routine returns to idle and the
		/// elements are hidden. The code below still runs once with 1, so the last frame uses the
		/// final curve values.
		/// </summary>
		public override void Update ()
		{
			base.Update();
			switch(currentRoutine)
			{
			case Routine.fadeComplited: 
				routineProgress += Time.deltaTime * 1.2f; //1 - 0.833s
				if(routineProgress >= 1)
				{
					routineProgress = 1;
					currentRoutine = Routine.idle;
					pin.Hide();
					background.Hide();
					progressBack.Hide();
					progressBar.Hide();
					icon.Hide();
				}
				// Perspective anchor: position plus size times the offset, so (0.5, 0.9) means the
				// horizontal middle, 90% along the height.
				Vector2 a = v2Position;
				a.x += v2Size.x * iconPerspectiveSenterOffset.x;
				a.y += v2Size.y * iconPerspectiveSenterOffset.y;
				Vector2 v = new Vector2(complitedAngle.Evaluate(routineProgress), 0);
				this.SetPerspectiveRotation(new PerspectiveParams(a, v, 1f, 1f));
				float scale = complitedLabelScale.Evaluate(routineProgress);
				complitedLabel.scale = new Vector2(scale, scale);
				// Badge alpha falls as its scale grows: a scale of 2 gives an alpha of 0.5.
				complitedLabel.color = new Color(1f, 1f, 1f, 1f/scale);
				float alpha = complitedAlpha.Evaluate(routineProgress);
				Color c = new Color(1f, 1f, 1f, alpha);
				pin.color = c;
				background.color = c;
				progressBack.color = c;
				progressBar.color = c;
				icon.color = c;

				break;
			}
		}

		/// <summary>
		/// Unsubscribes both handlers so events stop reaching a removed marker.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			DB.Events.Manager.onLadderStepComplited -= LadderStepComplited;
			DB.Events.Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;
		}
	}

	/// <summary>
	/// Иконка случайной гонки на карте
	/// </summary>
	public class RandomActivityIcon : ActivitiIcon
	{
		#region Элементы окна
		private TexturedRect pin;
		private TexturedRect icon;
		private TexturedRect background;
		private Label label;
		#endregion
		private Activty.Region region;
		/// <summary>
		/// Backing field; write through the activity_random property so the base activity stays in
		/// sync.
		/// </summary>
		private Activty.Activity_Random _activity_random;
		/// <summary>
		/// Set when the shown race is replaced, and consumed on the next map activation to fade the
		/// hidden marker back in.
		/// </summary>
		private bool needBlink;

		/// <summary>
		/// Unlike the ladder marker, this constructor always builds every element.
		/// </summary>
		public RandomActivityIcon(Activty.Region region, Activty.Activity_Random activity) : base(activity)
		{
			Style("width:0.2368sh;height:0.28sh;top:0.08sh;right:0px;");
			this.region = region;
			activity_random = activity;
			Atlas atlas = Environments.MapViewNew.mapAtlas;
			label = new Label(new Unit(0.047f, SUnit.screenHeight), TextAlign.center, TextVAlign.top);
			label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1, 0.31f), 0.1f, 0.33f).SetColorFilling(Color.white, new Color(0.55F, 0.75F, 0.98F), FontColorFilling.verticalGradient).Style("width:100%;height:0.045sh;bottom:0.24sh;").AppendTo(this);
			pin = new TexturedRect().SetSprite(atlas["activity.pin"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0px;").AppendTo(this) as TexturedRect;
			background = new TexturedRect().SetSprite(atlas["activity.background"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0.08sh;").AppendTo(this) as TexturedRect;
			
			// Must come after background is created, because SetIcon appends the icon to it.
			UpdateActivitiInfo();
			PrepareToPerspective();
			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.9f);
			iconPerspectiveAnglesKoef = new Vector2(0.35f, 0.6f);
			
			DB.Events.Manager.onRandomActivityComplited += RandomActivityChanged;
			DB.Events.Manager.onEnvironmentStateChanged += Manager_onEnvironmentStateChanged;
		}

		/// <summary>
		/// The setter also assigns the base activity, so base-class behaviour sees the current
		/// race.
		/// </summary>
		private Activty.Activity_Random activity_random
		{
			get {return _activity_random;}
			set 
			{
				_activity_random = value;
				this.activity = value;
			}
		}

		/// <summary>
		/// Drag variants format their title with a localized length: a length value of 1 reads key
		/// "activity.length.1". A type not listed leaves the icon and title unchanged.
		/// </summary>
		private void UpdateActivitiInfo()
		{
			switch(activity_random.raceDefinition.type)
			{
			case Activty.RaceType.drag:
				SetIcon("activity.icon.drag");
				SetRaceName(Localization.GetFormatetString("activity.raceType.drag", Localization.GetString("activity.length." + (int)activity_random.raceDefinition.length)));
				break;
				
			case Activty.RaceType.expert_drag:
				SetIcon("activity.icon.drag_expert");
				SetRaceName(Localization.GetFormatetString("activity.raceType.drag_expert", Localization.GetString("activity.length." + (int)activity_random.raceDefinition.length)));
				break;

			case Activty.RaceType.rollon_drag:
				SetIcon("activity.icon.drag_rollon");
				SetRaceName(Localization.GetFormatetString("activity.raceType.drag_rollon", Localization.GetString("activity.length." + (int)activity_random.raceDefinition.length)));
				break;
				
			case Activty.RaceType.breakout:
				SetIcon("activity.icon.breakout");
				SetRaceName(Localization.GetString("activity.raceType.breakout"));
				break;
			}
		}

		protected void SetRaceName(string name)
		{
			label.SetText(name);
		}

		/// <summary>
		/// Creates the icon element once, then only swaps its sprite, so repeated updates do not
		/// stack icons.
		/// </summary>
		protected void SetIcon(string iconName)
		{
			Atlas atlas = Environments.MapViewNew.mapAtlas;
			if(icon == null)
				icon = new TexturedRect().Style("center:0px;middle:0px;").AppendTo(background) as TexturedRect;
			icon.SetSprite(atlas[iconName], SpriteSetMode.textureAndSize);
		}
		
		public override void SetIconAlpha (float alpha)
		{
			if(removed) return;
			base.SetIconAlpha(alpha);
			Color c = new Color(1f, 1f, 1f, alpha);
			background.color = c;
			pin.color = c;
			icon.color = c;
			label.color = c;
			label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f * alpha), 0.1f, 0.33f);
		}

		public override void SetHighlightMark ()
		{
			base.SetHighlightMark();
			highlightingRect = new TexturedRect().SetSprite(Environments.MapViewNew.mapAtlas["activity.background.glow"], SpriteSetMode.textureAndSize).Style("center:0px;bottom:0.08sh;z-index:5;").AppendTo(this) as TexturedRect;
		}

		/// <summary>
		/// When the map activates after a race change, the marker fades back in over 0.3 s after a
		/// 0.5 s delay.
		/// </summary>
		void Manager_onEnvironmentStateChanged (DB.Events.Environment_StateChanged evnt)
		{
			if(evnt.environment is DB.Environments.MapViewNew)
			{
				if(evnt.state == LanteTra.Environment_State.activation && needBlink)
				{
					needBlink = false;
					new Timer(0.5f, () => 
					{
						FadeInRecursively(0.3f);
					}, "RandomActivityIcon.Environment_State.activation");
				}
			}
		}

		/// <summary>
		/// Reacts only when the event's previous activity is the exact instance shown here. The
		/// marker is hidden, switched to the next race, and reappears on the next map activation.
		/// </summary>
		void RandomActivityChanged (DB.Events.Region_RandomActivity_Complited evnt)
		{
			if(evnt.region == region && evnt.prew == _activity_random)
			{
				needBlink = true;
				activity_random = evnt.next;
				Hide();
				UpdateActivitiInfo();
			}
		}

		public override void TapAction ()
		{
			base.TapAction();
			// Opens the race window for the activity currently shown.
			new BeginRandomRaceWindows(region, activity_random);
		}

		public override void Update ()
		{
			base.Update();
		}

		public override void Remove()
		{
			base.Remove();
			DB.Events.Manager.onRandomActivityComplited -= RandomActivityChanged;
			DB.Events.Manager.onEnvironmentStateChanged -= Manager_onEnvironmentStateChanged;
		}
	}

	/// <summary>
	/// Заглушка «в разработке» на карте
	/// </summary>
	public class UnderConstruction : ActivitiIcon
	{
		#region Элементы окна
		private TexturedRect background;
		#endregion

		private Texture2D pictureTetxure;

		/// <summary>
		/// Resources.Load returns null when the localized picture is missing, so the English
		/// texture is used instead.
		/// </summary>
		public UnderConstruction(Activty.Activity activity) : base(activity)
		{
			Style("width:0.9276sh;height:0.3486sh;center:0px;middle:0px;");
			pictureTetxure = Resources.Load<Texture2D>("texture/under_construction_" + Localization.prefix) ?? Resources.Load<Texture2D>("texture/under_construction_en");
			Atlas atlas = Environments.MapViewNew.mapAtlas;
			background = new TexturedRect().SetTexture(pictureTetxure).Style("width:100%;height:100%;").AppendTo(this) as TexturedRect;
			PrepareToPerspective();
			// A vertical offset of 1 puts the perspective anchor at the full height of the
			// picture.
			iconPerspectiveSenterOffset = new Vector2(0.5f, 1f);
			iconPerspectiveAnglesKoef = new Vector2(0.35f, 0.6f);
		}
		
		public override void SetIconAlpha (float alpha)
		{
			if(removed) return;
			base.SetIconAlpha(alpha);
			Color c = new Color(1f, 1f, 1f, alpha);
			background.color = c;
		}


		public override void Update ()
		{
			base.Update();
		}

		/// <summary>
		/// The texture this instance loaded is unloaded before base removal, and it is not usable
		/// afterwards.
		/// </summary>
		public override void Remove()
		{
			Resources.UnloadAsset(pictureTetxure);
			base.Remove();
		}
	}
}
