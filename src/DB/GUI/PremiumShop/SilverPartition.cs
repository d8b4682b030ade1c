/*
 * Lets the player convert gold into silver at 200 silver per gold, picked with a drag slider in
 * steps of 25 gold. The slider reports gold amounts through onChanged; SliderChanged previews the
 * resulting balances and enables the button, and Convert applies the change to PlayerState and
 * resets the slider. The slider range follows the player's gold, capped at 1000, and is refreshed
 * whenever PlayerState reports a gold change. The nested ConvertSlider maps the finger's x
 * position to a step, moves the knob and the filled rail, and shows the chosen gold in a bubble.
 */
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using DB.GUI.Popup;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.PremiumShop
{
	public class SilverPartition : Partition
	{
		private ConvertSlider slider;
		private Label resultSilverLabel;
		private Label resultGoldLabel;
		private ConvertButton convertButton;
		/// <summary>
		/// Last gold amount reported by the slider. Convert reads it, and zero means there is
		/// nothing to convert.
		/// </summary>
		private int lastConvertAmount;

		public SilverPartition(Shop owner) : base(owner, ShopPartition.silver)
		{
			var sharedAtlas = Atlas.Get("shared");
			var atlas = Atlas.Get("shop");

			new Label(new ScreenHeight(0.05F), TextAlign.center, TextVAlign.top)
				.SetColorFilling()
				.SetEmbedProcess(CourceIconDraw)
				.SetText(Localization.GetString("shop.convert.cource"))
				.Style("width:100%;height:0.07sh;top:0.02sh;center:0px;")
				.AppendTo(this);

			new Label(new ScreenHeight(0.06F), TextAlign.center, TextVAlign.top)
				.SetText(Localization.GetString("shop.convert.result"))
				.Style("width:100%;height:0.07sh;top:0.133sh;color:#ccc;")
				.AppendTo(this);

			var resultContainer = new TexturedRect()
				.SetSprite(atlas["convert.result.back"])
				.Style("width:0.9631sh;height:0.1210sh;center:0px;top:0.24007sh;")
				.AppendTo(this);

			new TexturedRect()
				.SetSprite(sharedAtlas["icon.silver.45"])
				.Style("left:0.22sh;top:0.03sh;")
				.AppendTo(resultContainer);

			// The result labels start at the current balances and later show the preview after
			// conversion.
			resultSilverLabel = new Label(new ScreenHeight(0.065F), TextAlign.left, TextVAlign.top)
				.SetText(PlayerState.silver.ToString("N", Helpers.numberFormat))
				.Style("top:0.015sh;left:0.29sh;width:0.4sh;")
				.AppendTo(resultContainer) as Label;

			new TexturedRect()
				.SetSprite(sharedAtlas["icon.gold.45"])
				.Style("left:0.56sh;top:0.03sh;")
				.AppendTo(resultContainer);

			resultGoldLabel = new Label(new ScreenHeight(0.065F), TextAlign.left, TextVAlign.top)
				.SetColorFilling(new UnityEngine.Color(0.961f, 0.925f, 0.463f), new UnityEngine.Color(0.7f, 0.6f, 0.27f), FontColorFilling.verticalGradient)
				.SetText(PlayerState.gold.ToString("N", Helpers.numberFormat))
				.Style("top:0.015sh;left:0.63sh;width:0.4sh;")
				.AppendTo(resultContainer) as Label;

			slider = new ConvertSlider(this)
				.Style("width:100%;pixel-correction:0,0.16,0,0.16#sh;top:0.52sh;")
				.AppendTo(this) as ConvertSlider;

			slider.onChanged += SliderChanged;
			// Runs after the slider exists, since it calls SetMaxValue on it.
			UpdateSliderRange();

			// Starts disabled because the slider starts at zero; SliderChanged enables it once a
			// nonzero amount is picked.
			convertButton = new ConvertButton(Convert)
				.Disable(true)
				.Style("center:0px;top:0.67sh;")
				.AppendTo(this) as ConvertButton;

			PlayerState.onStateChange += PlayerStateChanged;
		}

		public void CourceIconDraw(TextEmbed embed)
		{
			Helpers.DescIconDrow_Base(embed, 1.7f);
		}

		private void PlayerStateChanged(PlayerState.State state)
		{
			switch (state)
			{
				case PlayerState.State.gold:
					UpdateSliderRange();
					break;
			}
		}

		private void SliderChanged(int amount)
		{
			lastConvertAmount = amount;
			// Example: amount 150 previews silver plus 30,000 and gold minus 150.
			var silverAmount = amount * 200;
			var goldAmount = -amount;

			resultSilverLabel.SetText((PlayerState.silver + silverAmount).ToString("N", Helpers.numberFormat));
			resultGoldLabel.SetText((PlayerState.gold + goldAmount).ToString("N", Helpers.numberFormat));
			convertButton.Disable(amount == 0);
		}

		private void Convert()
		{
			if (lastConvertAmount == 0)
			{
				return;
			}
			// Gold can drop after the slider was set, so it is checked again here; choosing 300
			// with 120 gold opens the popup with a shortfall of 180.
			if (lastConvertAmount > DB.Progress.PlayerState.gold)
			{
				new DB.GUI.Popup.NeedMoreGold(lastConvertAmount - DB.Progress.PlayerState.gold, true);
				return;
			}

			// Integer division rounds the logged amount down to hundreds, so 375 is logged as 300.
			Metrics.LogEvent("premShop", new MetricEventParam[] { new MetricEventParam("silver", new MetricEventParam[] { new MetricEventParam("convert", this.lastConvertAmount / 100 * 100) }) });
			var silverAmount = this.lastConvertAmount * 200;
			var goldAmount = -this.lastConvertAmount;
			PlayerState.AddSilver(silverAmount, CurrencyStream.in_silver_convert);
			PlayerState.AddGold(goldAmount);
			this.resultSilverLabel.SetText(PlayerState.silver.ToString("N", Helpers.numberFormat));
			this.resultGoldLabel.SetText(PlayerState.gold.ToString("N", Helpers.numberFormat));
			this.lastConvertAmount = 0;
			// Reset fires onChanged(0), which runs SliderChanged, refreshes the labels and
			// disables the button again.
			this.slider.Reset();
			Helpers.PlayClickSound(SoundActionID.money_spend);
		}

		private void UpdateSliderRange()
		{
			int maxValue = PlayerState.gold;
			// Example: 2,500 gold caps at 1,000, giving 40 steps; 90 gold gives 3 steps, so at
			// most 75 gold can be picked.
			if (maxValue > 1000) maxValue = 1000;

			slider.SetMaxValue(maxValue);
		}

		override public void Remove()
		{
			PlayerState.onStateChange -= PlayerStateChanged;
			base.Remove();
		}

		public class ConvertButton : ButtonShared
		{
			public ConvertButton(System.Action tapAction) : base(Localization.GetString("shop.convert.button"), tapAction, TextureSprite.roundBig_Orange)
			{
				label.SetFontSize(new Unit(0.058f, SUnit.screenHeight))
					.Style("top:0.0185sh;");

				Style("width:0.50sh;height:0.11sh;");
			}
		}

		public class ConvertSlider : Rect
		{
			private StretchHorizontal reailBack;
			private StretchHorizontal railFront;
			private Label goldLabel;
			private TexturedRect slider;
			private Element bubble;

			/// <summary>
			/// railOffset is the margin at each end of the rail and sliderOffset is half of the
			/// 0.28 sh knob, so a left of railOffset - sliderOffset centres the knob on the start
			/// of the rail.
			/// </summary>
			private float railOffset;
			private float railLength;
			private float sliderOffset;

			/// <summary>
			/// maxSteps counts 25-gold steps, fingerBuisy lets only one touch drive the slider at a
			/// time, and lastValue is the current step.
			/// </summary>
			private int maxSteps;
			private bool fingerBuisy;
			private int lastValue;

			public ConvertSlider(SilverPartition partition)
			{
				var atlas = Atlas.Get("shop");
				var sharedAtlas = Atlas.Get("shared");

				Style("height:0.1078sh;");

				reailBack = (new StretchHorizontal(0.0078F.screenHeight()))
					.SetSprite(atlas["convert.rail.back"], 6f)
					.Style("width:100%;middle:0px;z-index:5;")
					.AppendTo(this)
					as StretchHorizontal;

				railFront = (new StretchHorizontal(0.0078F.screenHeight()))
					.MakeDynamic()
					.SetSprite(atlas["convert.rail.front"], 6f)
					.Style("width:0.3sh;;middle:0px;")
					.AppendTo(reailBack)
					as StretchHorizontal;

				// The knob starts transparent (#fff0); FingerDown fades it in and the end of the
				// touch fades it out.
				slider = new TexturedRect()
					.SetSprite(atlas["convert.slider.back"])
					.Style("middle:0px;width:0.28sh;height:0.28sh;left:0.16sh;color:#fff0;")
					.IgnoreEvents()
					.SetOuter(partition)
					.AppendTo(this)
					as TexturedRect;

				var circle = new TexturedRect()
					.SetSprite(atlas["convert.slider.front"])
					.Style("middle:0px;center:0px;z-index:15;")
					.AppendTo(slider);

				bubble = new TexturedRect()
					.SetSprite(atlas["convert.slider.bubble"])
					.SetOuter(partition)
					.Style("left:-0.02sh;top:-0.02sh;")
					.AppendTo(slider);

				new TexturedRect()
					.SetSprite(sharedAtlas["icon.gold.45"])
					.Style("left:0.01sh;top:0.012sh;")
					.AppendTo(bubble);

				goldLabel = new Label(new ScreenHeight(0.065F), TextAlign.left, TextVAlign.top)
					.SetColorFilling(new UnityEngine.Color(0.961f, 0.925f, 0.463f), new UnityEngine.Color(0.7f, 0.6f, 0.27f), FontColorFilling.verticalGradient)
					.SetText("0")
					.Style("width:100%;height:100%;left:0.078sh;top:-0.002sh;")
					.AppendTo(bubble) as Label;

				OnFingerDown(FingerDown);

				float scrH = LanteTra.UI.GUI.active.screenHeight;

				// Example: a screen height of 1000 px gives railOffset 39.4 and sliderOffset 140.
				railOffset = scrH * 0.0394f;
				sliderOffset = scrH * 0.14f;

				slider.left = new Unit(railOffset - sliderOffset);
				railFront.width = new Unit(railOffset);
			}

			public event System.Action<int> onChanged;

			public void SetMaxValue(int maxValue)
			{
				// Integer division drops any remainder below 25 gold.
				maxSteps = maxValue / 25;
			}

			public override Element SetSize(UnityEngine.Vector2 v2NS)
			{
				// The rail length excludes both margins, so with a width of 800 and a railOffset
				// of 39.4 it is 721.2. The drag handler divides by this value, so it relies on
				// SetSize having run.
				railLength = v2NS.x - railOffset - railOffset;
				return base.SetSize(v2NS);
			}

			public void Reset()
			{
				slider.left = new Unit(railOffset - sliderOffset);
				railFront.width = new Unit(railOffset);
				lastValue = 0;
				goldLabel.SetText("0");
				if (onChanged != null) onChanged(0);
			}

			private void FingerDown(Element sender, Event evnt)
			{
				if (fingerBuisy) return;
				fingerBuisy = true;

				slider.StopAnimation().Animate(0.2F, new Animations.Color(new UnityEngine.Color(1f, 1f, 1f, 1f)));

				var touchState = evnt.touchState;
				touchState.onUpdate += (f) =>
				{
					// The finger position is measured from the start of the rail and clamped to
					// the 0..1 range.
					var value = (f.position.x - this.v2Position.x - railOffset) / railLength;
					if (value < 0F) value = 0F;
					if (value > 1F) value = 1F;

					// Rounds to the nearest step: with 40 steps and value 0.61, 24.4 + 0.5
					// truncates to 24, which is 600 gold.
					var target = (int)((float)maxSteps * value + 0.5F);
					if (target != this.lastValue)
					{
						this.lastValue = target;

						// The knob and the fill snap to the step's position instead of following
						// the finger exactly.
						value = (float)target / (float)maxSteps;
						slider.left = new Unit(railOffset - sliderOffset + railLength * value);
						railFront.width = new Unit(railOffset + railLength * value);
						goldLabel.SetText((this.lastValue * 25).ToString("N", Helpers.numberFormat));

						if (onChanged != null)
						{
							// Listeners receive gold rather than steps, so step 24 reports 600.
							onChanged(target * 25);
						}
					}
				};
				touchState.onEnded += (f) =>
				{
					slider.StopAnimation().Animate(0.2F, new Animations.Color(new UnityEngine.Color(1f, 1f, 1f, 0f)));
					// Frees the slider so the next FingerDown can start a new drag.
					fingerBuisy = false;
				};
			}
		}
	}
}
