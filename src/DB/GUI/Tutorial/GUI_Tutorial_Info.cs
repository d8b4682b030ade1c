/*
 * Shows a tutorial hint window with text, an optional pointing arrow and animated transitions. The
 * constructor locks the tutorial atlas and builds the background, border, two labels and a hidden
 * arrow; RemoveInfo or Remove later unlocks the atlas. The first SetText sizes the window to the
 * text at once, while later calls cross-fade to the other label and resize the window over about a
 * third of a second in Update. SetArrow places the arrow on one side, and StartArrawAnimation
 * makes Update bob it by a small sine offset.
 */
namespace DB.GUI.Tutorial
{
	using LanteTra;
	using LanteTra.UI;

	public class InfoWindow : Rect
	{
		private enum Routine
		{
			idle,
			changeText
		}

		/// <summary>
		/// Drives the text cross-fade; progress runs from 0 to 1 in Update.
		/// </summary>
		private Routine currentRoutine;
		private float routineProgress;

		TexturedRect back;
		Border windowsBorder;
		Label mainLabel;
		Label addLabel;
		TexturedRect arrowRect;

		Atlas atlas;

		/// <summary>
		/// False until the first SetText; decides between instant sizing and an animated change.
		/// </summary>
		private bool windowInited;
		private UnityEngine.Vector2 beginSize;
		private UnityEngine.Vector2 endSize;

		ArrowSide side;
		bool animateWindow;
		float animationProgress;

		public InfoWindow()
		{
			// z-index 200 puts the window above the action icons at 150, and it ignores input
			// events.
			this.AppendToRoot().Style("z-index:200").IgnoreEvents(true);

			atlas = Atlas.LockTemporary("texture/gui/atlas/tutorial/", "tutorial");

			back = new TexturedRect().SetSprite(atlas["window_back"], SpriteSetMode.textureOnly)
				.Style("width:0.93sh;height:0.2065sh;z-index:2;").AppendTo(this) as TexturedRect;

			windowsBorder = new Border(new Unit(0.0855f, SUnit.screenHeight))
				.SetSprite(atlas["window_border"], new Unit(65f))
				.Style("width:100%;height:100%;z-index:5;" +
					"pixel-correction:-0.074,-0.074,-0.074,-0.074#sh;")
				.SetOuter(GUI.active.rootNode)
				.AppendTo(this) as Border;

			mainLabel = new Label(new Unit(0.037f, SUnit.screenHeight))
				.SetAutosize(false, true)
				.Style("width:100px;heitgh:100%;z-index:10;left:0.02sh;top:0.01sh;")
				.AppendTo(this) as Label;

			addLabel = new Label(new Unit(0.037f, SUnit.screenHeight))
				.SetAutosize(false, true)
				.Style("width:100px;heitgh:100%;z-index:10;left:0.02sh;top:0.01sh;")
				.AppendTo(this).Hide() as Label;

			arrowRect = new TexturedRect()
				.AppendTo(this).SetOuter(GUI.active.rootNode).Hide() as TexturedRect;

			routineProgress = 0f;
			currentRoutine = Routine.idle;
		}

		public InfoWindow SetText(string text, float maxWidth = 0.9f)
		{
			if (windowInited)
			{
				// The new text goes into the hidden label at zero alpha and is measured for the
				// target size, padded by 0.03 screen heights on each axis.
				addLabel.SetTextAreaSize(new UnityEngine.Vector2(maxWidth * owner.screenHeight, 50f))
					.SetText(text, true).Show().color = new UnityEngine.Color(1f, 1f, 1f, 0f);
				var s = addLabel.fontParams.calculatedSize;

				endSize = new UnityEngine.Vector2(
					s.x + owner.screenHeight * 0.03f,
					s.y + owner.screenHeight * 0.03f);

				// After the swap mainLabel holds the new text and addLabel the old text, which
				// Update fades out and then hides.
				Label swap = mainLabel;
				mainLabel = addLabel;
				addLabel = swap;

				currentRoutine = Routine.changeText;
				routineProgress = 0f;
			}
			else
			{
				mainLabel.SetTextAreaSize(new UnityEngine.Vector2(maxWidth * owner.screenHeight, 50f))
					.SetText(text, true);

				var s = mainLabel.fontParams.calculatedSize;

				beginSize = new UnityEngine.Vector2(
					s.x + owner.screenHeight * 0.03f,
					s.y + owner.screenHeight * 0.03f);

				// On the first call the window takes the padded text size with no animation, e.g.
				// a 300 by 40 text on a 1000-pixel-high screen gives 330 by 70.
				width = new Unit(beginSize.x);
				height = new Unit(beginSize.y);

				windowInited = true;
			}

			return this;
		}

		public InfoWindow StartArrawAnimation()
		{
			animateWindow = true;
			return this;
		}

		/// <summary>
		/// Colours only the current main label; during a text change, the fade in Update sets it
		/// back to white.
		/// </summary>
		public InfoWindow SetTextColor(UnityEngine.Color color)
		{
			mainLabel.color = color;
			return this;
		}

		/// <summary>
		/// Offsets of -0.09 screen heights put the arrow just outside the chosen edge, and left and
		/// bottom use mirrored sprites. The position then aligns it along that edge: begin is top
		/// or left, end is bottom or right.
		/// </summary>
		public InfoWindow SetArrow(ArrowSide side, ArrowPosition position = ArrowPosition.middle)
		{
			arrowRect.Show();
			this.side = side;
			switch (side)
			{
			case ArrowSide.right:
				arrowRect.SetSprite(atlas["target_arrow_h"],
				 	SpriteSetMode.textureAndSize).Style("right:-0.09sh;");
				break;
			case ArrowSide.left:
				arrowRect.SetSprite(atlas["target_arrow_h"].FlopU(),
					SpriteSetMode.textureAndSize).Style("left:-0.09sh;");
				break;
			case ArrowSide.bottom:
				arrowRect.SetSprite(atlas["target_arrow_v"].FlopV(),
					SpriteSetMode.textureAndSize).Style("bottom:-0.09sh;");
				break;
			case ArrowSide.top:
				arrowRect.SetSprite(atlas["target_arrow_v"],
					SpriteSetMode.textureAndSize).Style("top:-0.09sh;");
				break;
			}

			if (side == ArrowSide.left || side == ArrowSide.right)
			{
				switch (position)
				{
				case ArrowPosition.begin:
					arrowRect.top = new Unit(0f, SUnit.screenHeight);
					break;
				case ArrowPosition.middle:
					arrowRect.middle = new Unit(0f, SUnit.screenHeight);
					break;
				case ArrowPosition.end:
					arrowRect.bottom = new Unit(0f, SUnit.screenHeight);
					break;
				}
			}

			if (side == ArrowSide.top || side == ArrowSide.bottom)
			{
				switch (position)
				{
				case ArrowPosition.begin:
					arrowRect.left = new Unit(0f, SUnit.screenHeight);
					break;
				case ArrowPosition.middle:
					arrowRect.center = new Unit(0f, SUnit.screenHeight);
					break;
				case ArrowPosition.end:
					arrowRect.right = new Unit(0f, SUnit.screenHeight);
					break;
				}
			}

			return this;
		}

		public override void Update()
		{
			base.Update();
			switch (currentRoutine)
			{
			case Routine.changeText:
				{
					// At 3 per second the change lasts about 0.33 s; at progress 0.5 the window is
					// halfway between the old and new sizes and both labels are at half alpha.
					routineProgress += UnityEngine.Time.deltaTime * 3f;
					if (routineProgress >= 1f)
					{
						routineProgress = 1f;
						currentRoutine = Routine.idle;
						// The reached size becomes the start size for the next change.
						beginSize = endSize;
						addLabel.Hide();
					}
					mainLabel.color = new UnityEngine.Color(1f, 1f, 1f, routineProgress);
					addLabel.color = new UnityEngine.Color(1f, 1f, 1f, 1f - routineProgress);
					var c = UnityEngine.Vector2.Lerp(beginSize, endSize, routineProgress);
					width = new Unit(c.x);
					height = new Unit(c.y);
				}
				break;
			}

			// SetArrow must run first, because the offset follows the stored side.
			if (animateWindow)
			{
				// Progress wraps every 2 seconds; the offset is -0.09 plus 0.005 times sin(2π ×
				// progress), e.g. -0.085 screen heights at progress 0.25.
				animationProgress += UnityEngine.Time.deltaTime * 0.5f;
				if (animationProgress > 1f)
					--animationProgress;

				switch (side)
				{
				case ArrowSide.bottom:
					arrowRect.bottom = new Unit(-0.09f + UnityEngine.Mathf.Sin(animationProgress * 6.2831f) * 0.005f, SUnit.screenHeight);
					break;
				case ArrowSide.top:
					arrowRect.top = new Unit(-0.09f + UnityEngine.Mathf.Sin(animationProgress * 6.2831f) * 0.005f, SUnit.screenHeight);
					break;
				case ArrowSide.left:
					arrowRect.left = new Unit(-0.09f + UnityEngine.Mathf.Sin(animationProgress * 6.2831f) * 0.005f, SUnit.screenHeight);
					break;
				case ArrowSide.right:
					arrowRect.right = new Unit(-0.09f + UnityEngine.Mathf.Sin(animationProgress * 6.2831f) * 0.005f, SUnit.screenHeight);
					break;
				}
			}
		}

		/// <summary>
		/// Fades the visible parts over 0.5 s, then after 0.6 unlocks the atlas and removes the
		/// window through ani. Both removed checks skip this work if Remove already ran, since
		/// Remove unlocks the atlas itself.
		/// </summary>
		public void RemoveInfo()
		{
			if (removed)
				return;
			back.FadeOut(0.5f);
			windowsBorder.FadeOut(0.5f);
			mainLabel.FadeOut(0.5f);
			arrowRect.FadeOut(0.5f);

			new Timer(0.6f, delegate
			{
				if (removed)
					return;
				Atlas.UnlockTemporary("tutorial");
				ani();
			}, "InfoWindow.RemoveInfo");
		}

		public override void Remove()
		{
			Atlas.UnlockTemporary("tutorial");
			base.Remove();
		}

		/// <summary>
		/// Calls base.Remove directly, so the override's atlas unlock does not run a second time.
		/// </summary>
		void ani()
		{
			base.Remove();
		}
	}
}
