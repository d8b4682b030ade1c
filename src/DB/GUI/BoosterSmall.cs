/*
 * Draws a small booster tile whose border and blot colour follow the booster's tier, with its icon
 * loaded from a bundle; a null booster gives a greyed empty tile. The tile can be greyed out when
 * unavailable for a car and activity, and can show a count. Select and Deselect set a routine that
 * Update advances each frame, lifting the tile with a perspective scale and fading a glow in or
 * out over a quarter second.
 */
namespace DB.GUI {
	using LanteTra.UI;
	using UnityEngine;
	using LanteTra;
	using DB.Boosters;
	using DB.Activty;
	using DB.Cars;
	using DB.Cards;

	public class BoosterSmall : TexturedRect
	{
		enum Routine
		{
			idle,
			selecting,
			deselecting
		}

		/// <summary>
		/// The current animation; while idle, Update does nothing beyond the base update.
		/// </summary>
		Routine routine;
		float routineProgress;
		Atlas boostersAtlas;
		public readonly Booster booster;
		Border border;
		Element glow;
		/// <summary>
		/// PrepareToPerspective runs once, on the first animated selection, before
		/// SetPerspectiveRotation is used.
		/// </summary>
		bool matrixInited;
		System.Action<BoosterSmall> onSelect;
		public BoosterAvailable boosterAvailable;
		Label countLabel;
		bool selected;

		public BoosterSmall(Booster booster, System.Action<BoosterSmall> onSelect)
		{
			boostersAtlas = Atlas.Get("boosters");
			SetSprite(boostersAtlas["slot.small.back"]);

			this.booster = booster;
			this.onSelect = onSelect;

			border = new Border(new Unit(0.0157f, SUnit.screenHeight)).Style("width:100%;height:100%;pixel-correction:-0.003#sh").SetOuter(true).AppendTo(this) as Border;

			AtlasSprite shot = boostersAtlas["blot.small"];

			TexturedRect blotBack = new TexturedRect().SetSprite(shot).Style("center:0px;middle:0px;z-index:2;").AppendTo(this) as TexturedRect;
			TexturedRect boosterIcon = new TexturedRect().Style("center:0px;middle:0px;z-index:4;").AppendTo(this) as TexturedRect;

			glow = new Border(new Unit(0.0315f, SUnit.screenHeight))
				.SetSprite(boostersAtlas["slot.glow"], new Unit(24f))
				.Style("width:100%;height:100%;pixel-correction:-0.02#sh;z-index:-2;")
				.Hide()
				.SetOuter(true)
				.AppendTo(this) as Border;

			// A null booster is treated as tier none, which desaturates the border and the tile
			// and shows the empty blot sprite.
			switch (booster != null ? booster.tier : CardsTier.none)
			{
				case CardsTier.none:
					border.SetSprite(boostersAtlas["border.normal"], new Unit(12))
						.Render_Correction(RMode_Correction.saturation);
					border.saturation = 0;                                     

					Render_Correction(RMode_Correction.saturation).saturation = 0.2f;
					
					blotBack.SetSprite(boostersAtlas["none"]);
					break;

				case CardsTier.normal:
					border.SetSprite(boostersAtlas["border.blue"], new Unit(12));
					blotBack.VertexPaint(Booster.blotColor_normal);
					break;

				case CardsTier.special:
					border.SetSprite(boostersAtlas["border.orange"], new Unit(12));
					blotBack.VertexPaint(Booster.blotColor_special);
					break;

				case CardsTier.legendary:
					border.SetSprite(boostersAtlas["border.purple"], new Unit(12));
					blotBack.VertexPaint(Booster.blotColor_legendary);
					break;
			}

			if(booster != null)
			{
				BundleManager.GetBundle("icon_small", (bundle)=>
				{
					Texture t = bundle.GetObject<Texture>("booster_" + (int)booster.id);
					boosterIcon.width = new Unit(t.width / 760f, SUnit.screenHeight);
					boosterIcon.height = new Unit(t.height / 760f, SUnit.screenHeight);
					boosterIcon.SetTexture(t);
				});
			}

			// Tiles built without a callback, like the one in BoosterActivation, take no taps.
			if(this.onSelect != null)
				onTap += OnTap;
		}

		public BoosterSmall CheckAvailableCondition(Car car, Activity activity)
		{
			// An empty tile counts as available and keeps its look.
			if(booster == null)
			{
				boosterAvailable = new BoosterAvailable(true);
				return this;
			}

			boosterAvailable = booster.IsAvailable(car, activity);
			
			if(!boosterAvailable.available)
			{
				// An unavailable tile has its children and itself desaturated, and the children
				// are dimmed to 70% grey.
				EachChildren((e)=>
				{
					e.Render_Correction(RMode_Correction.saturation).saturation = 0;
					e.color = new Color(.7f, .7f, .7f);
				}, false);

				Render_Correction(RMode_Correction.saturation).saturation = 0;
			}

			return this;
		}
		
		public BoosterSmall SetCount(int count)
		{
			// The count label is created on first use and reused by both SetCount overloads.
			if(countLabel == null)
			{
				countLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.right, TextVAlign.top)
					.SDF_Effect_Stroke(Color.black, 0.5f, 0.4f)
					.Style("width:0.09sh;height:0.062sh;right:0.004sh;bottom:0sh;z-index:20;")
					.AppendTo(this) as Label;
			}
			
			countLabel.SetText("x" + count);
			return this;
		}
		
		public BoosterSmall SetCount(int need, int count)
		{
			if(countLabel == null)
			{
				countLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.right, TextVAlign.top)
					.SDF_Effect_Stroke(Color.black, 0.5f, 0.4f)
					.Style("width:0.09sh;height:0.062sh;right:0.004sh;bottom:0sh;z-index:20;")
					.AppendTo(this) as Label;
			}
			
			countLabel.SetText(string.Format("{0}/{1}", count, need));
			
			// The count shows green when enough is held and red otherwise, so need 5 and count 3
			// gives a reddish 3/5.
			if(need <= count)
				countLabel.color = new Color(.7f, 1, .7f);
			else
				countLabel.color = new Color(1, .6f, .6f);
			
			return this;
		}

		void OnTap(Element sender, LanteTra.UI.Event evnt)
		{
			if(selected)
				return;

			Helpers.PlayClickSound(SoundActionID.tap_common);

			Select();
		}

		public void Select()
		{
			if(selected)
				return;
			
			selected = true;
			
			// onSelect fires before the null check, so an empty tile still reports its selection
			// even though it never animates.
			if(onSelect != null)
				onSelect(this);

			if(booster == null)
				return;

			if(!matrixInited)
			{
				PrepareToPerspective();
				matrixInited = true;
			}
			
			routine = Routine.selecting;
			routineProgress = 0;
			// The raised z-index draws the lifted tile above its neighbours, and Deselect sets it
			// back to 1.
			zIndex = 10;
			glow.Show().color = new Color(1, 1, 1, 0);
		}

		public void Deselect()
		{
			if(!selected)
				return;
			
			selected = false;

			if(booster == null)
				return;

			routine = Routine.deselecting;
			routineProgress = 0;
			zIndex = 1;
		}

		public override void Update()
		{
			base.Update();

			if(routine == Routine.idle)
				return;

			// The tile's centre is the pivot for the perspective scale.
			Vector2 pos = v2Position + v2Size * 0.5f;

			switch (routine)
			{
				case Routine.selecting:

					// Progress grows by four times the frame time, so a transition takes about
					// 0.25 s. At progress 0.5 the last value is 1.045 and the glow alpha is 0.5.
					routineProgress += Time.deltaTime * 4f;

					if(routineProgress >= 1)
					{
						routineProgress = 1;
						routine = Routine.idle;
					}
					
					SetPerspectiveRotation(new PerspectiveParams(pos, Vector2.zero, 1f, 1f + routineProgress * 0.09f));
					glow.color = new Color(1, 1, 1, routineProgress);

					break;

				case Routine.deselecting:

					routineProgress += Time.deltaTime * 4f;

					if(routineProgress >= 1)
					{
						routineProgress = 1;
						routine = Routine.idle;
						// The glow is hidden only once it has fully faded, so Select shows it
						// again.
						glow.Hide();
					}

					SetPerspectiveRotation(new PerspectiveParams(pos, Vector2.zero, 1f, 1.09f - routineProgress * 0.09f));
					glow.color = new Color(1, 1, 1, 1 - routineProgress);

					break;
			}
		}
	}
}
