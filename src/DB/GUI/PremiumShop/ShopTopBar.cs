/*
 * Shows the player's silver and gold in a bar across the top of the screen, with a button that
 * calls the environment's Escape. Both amounts start from PlayerState and then follow its
 * onStateChange event: each change makes an Incrementor count the label toward the new value and
 * flashes the label green on a rise or red otherwise. lastSilver and lastGold hold the previous
 * amounts so the handler can pick the flash colour. Remove has to run to unsubscribe from the
 * static event and remove both incrementors.
 */
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using UnityEngine;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.PremiumShop
{
	public class ShopTopBar : LanteTra.UI.Rect
	{
		private Label goldLabel;
		private Label silverLabel;

		/// <summary>
		/// Previous balances, compared with the new PlayerState values to choose the flash colour.
		/// </summary>
		private int lastSilver;
		private int lastGold;

		/// <summary>
		/// Each incrementor steps its shown value toward the target and reports intermediate values
		/// through onUpdate, which StateChanged points at SetSilver or SetGold.
		/// </summary>
		private Incrementor silverIncrement;
		private Incrementor goldIncrement;

		public ShopTopBar()
		{
			Style("width:100%;height:0.0657sh;z-index:100;")
				.AppendToRoot();

			var atlas = Atlas.Get("shop");
			var leftBack = new StretchHorizontal(0.0736F.screenHeight())
				.SetSprite(atlas["topbar.back.left"], 56F)
				.Style("height:100%;width:100%;pixel-correction:0,0.50,0,0#sh;")
				.AppendTo(this);

			var rightBack = new StretchHorizontal(0.0736F.screenHeight())
				.SetSprite(atlas["topbar.back.right"], 56F)
				.Style("height:100%;width:0.52sh;right:0.0px;")
				.AppendTo(this);

			new TexturedRect()
				.SetSprite(atlas["topbar.button"])
				.AppendTo(leftBack)
				.OnFingerUp((s, e) =>
				{
					Environment.current.Escape();
				});

			silverLabel = new Label(0.05F.screenHeight(), TextAlign.left, TextVAlign.top)
				.MakeDynamic()
				.SDF_Effect_Stroke(UnityEngine.Color.black, 0.4F, 0.8F)
				.SDF_SetThreshold(0.06F, 0.5F)
				.SetColorFilling(new UnityEngine.Color(0.961F, 0.961F, 0.961F), new UnityEngine.Color(0.7F, 0.7F, 0.7F), FontColorFilling.verticalGradient)
				.SetEmbedProcess(DescIconDrow)
				.Style("width:100%;height:0.09sh;z-index:25;left:0.05sh;top:0.002sh;")
				.AppendTo(rightBack)
				as Label;

			goldLabel = new Label(0.05F.screenHeight(), TextAlign.left, TextVAlign.top)
				.MakeDynamic()
				.SDF_Effect_Stroke(UnityEngine.Color.black, 0.4F, 0.8F)
				.SDF_SetThreshold(0.06F, 0.5F)
				.SetColorFilling(new UnityEngine.Color(0.961F, 0.925F, 0.463F), new UnityEngine.Color(0.7F, 0.6F, 0.27F), FontColorFilling.verticalGradient)
				.SetEmbedProcess(DescIconDrow)
				.Style("width:100%;height:0.09sh;z-index:25;left:0.3sh;top:0.002sh;")
				.AppendTo(rightBack)
				as Label;

			silverIncrement = new Incrementor(0.3F);
			goldIncrement = new Incrementor(0.3F);
			// Seeding both incrementors with the current balances makes later SetValueSmooth calls
			// start from the real amount.
			silverIncrement.SetValue(lastSilver = PlayerState.silver);
			goldIncrement.SetValue(lastGold = PlayerState.gold);
			SetSilver(lastSilver);
			SetGold(lastGold);

			PlayerState.onStateChange += StateChanged;
		}

		private void SetSilver(int amount)
		{
			// The <* e=...;> tag is an embed rendered through the label's embed process,
			// DescIconDrow; {0:N} formats the amount with Helpers.numberFormat.
			if (silverLabel != null)
				silverLabel.SetText(string.Format(Helpers.numberFormat, "<* e=silver.big;> {0:N}", amount));
		}

		private void SetGold(int amount)
		{
			if (goldLabel != null)
				goldLabel.SetText(string.Format(Helpers.numberFormat, "<* e=gold.big;> {0:N}", amount));
		}

		private void StateChanged(PlayerState.State state)
		{
			switch (state)
			{
				case PlayerState.State.silver:
					this.silverIncrement.SetValueSmooth(PlayerState.silver);
					// onUpdate is reassigned on every change, so each value the incrementor
					// produces is written to the label through SetSilver.
					this.silverIncrement.onUpdate = this.SetSilver;
					// An equal amount also takes the red branch: silver going from 500 to 800
					// flashes green, while 800 to 800 or lower flashes red, and in both cases the
					// label turns back to white over 0.1 s after a 0.2 s hold.
					if (PlayerState.silver > this.lastSilver)
						this.silverLabel
							.StopAnimation()
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(0.5F, 1F, 0.5F)))
							.Animate(0.2F, new Animations.Delay())
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(1F, 1F, 1F)));
					else
						this.silverLabel
							.StopAnimation()
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(1F, 0.5F, 0.5F)))
							.Animate(0.2F, new Animations.Delay())
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(1F, 1F, 1F)));
					// Updated after the comparison so the next change is compared with this one.
					this.lastSilver = PlayerState.silver;
					break;
				case PlayerState.State.gold:
					this.goldIncrement.SetValueSmooth(PlayerState.gold);
					// Same pattern as the silver case, applied to the gold incrementor and label.
					this.goldIncrement.onUpdate = this.SetGold;
					if (PlayerState.gold > this.lastGold)
						this.goldLabel
							.StopAnimation()
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(0.5F, 1F, 0.5F)))
							.Animate(0.2F, new Animations.Delay())
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(1F, 1F, 1F)));
					else
						this.goldLabel
							.StopAnimation()
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(1F, 0.5F, 0.5F)))
							.Animate(0.2F, new Animations.Delay())
							.Animate(0.1F, new Animations.Color(new UnityEngine.Color(1F, 1F, 1F)));
					this.lastGold = PlayerState.gold;
					break;
			}
		}

		public override void Remove()
		{
			// onStateChange is a static event, so without this it would keep a reference to the
			// removed bar and keep calling StateChanged on it.
			PlayerState.onStateChange -= StateChanged;
			this.goldIncrement.Remove();
			this.silverIncrement.Remove();

			base.Remove();
		}

		public void DescIconDrow(TextEmbed embed)
		{
			// Shared icon drawing for the coin embeds in both labels.
			Helpers.DescIconDrow_Base(embed, 1.7F);
		}
	}
}
