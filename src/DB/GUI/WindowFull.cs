/*
 * Full-screen modal window: a stencil-masked backdrop holding a central panel that tilts, scales
 * and slides into place, with a header, a coloured bottom border and glows above and below. The
 * constructor builds the element tree, appends it to the root and pushes an escape handler that
 * closes the window. Update drives a per-frame routine in which routineProgress rises to 1 during
 * fade-in and falls to 0 during fade-out. The same function of that progress sets every position,
 * colour, perspective and stencil value, so both directions show the same frames. Close starts
 * fade-out; at progress 0 Remove is scheduled after the update, and Remove pops the escape handler
 * if it is still bound.
 */
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;

using UnityEngine;

using Env = LanteTra.Environment;


namespace DB.GUI
{
	public class WindowFull : TileTextureRect
	{
		/// <summary>
		/// The first member is the enum default, so a new window starts in fadeIn with
		/// routineProgress at 0.
		/// </summary>
		enum Routine
		{
			fadeIn,
			fadeOut,
			idle
		}

		private Routine routine;
		private float routineProgress;


		private TexturedRect window;
		private AnimationCurve fadeInTopOffset;
		private AnimationCurve fadeInAngle;
		private AnimationCurve fadeInScale;
		private PerspectiveParams windowRotation;


		protected TexturedRect header;
		

		public event System.Action onDesapear;


		private Element bottomGlow;
		private Element bottomBorder;
		private Element upGlow;


		/// <summary>
		/// Overwritten by every new instance, so it refers to the most recently constructed window.
		/// </summary>
		private static WindowFull current;
		/// <summary>
		/// True while this window's escape handler is on the environment's stack. Close, Remove and
		/// the handler itself clear it, so this class pops the stack at most once per window.
		/// </summary>
		private bool escapeEventBinded;
		/// <summary>
		/// Makes Close take effect once: later calls return at once, so onDesapear is raised only
		/// once.
		/// </summary>
		private bool closed;

		private bool inited;

		public WindowFull()
		{
			current = this;

			Atlas shared = Atlas.Get("shared");



			// Sampled with routineProgress in Update to give the panel's vertical offset (added to
			// 0.25sh), its x rotation angle and its scale.
			fadeInTopOffset = Common.CurveDeserealize("0:0.2:-0.004500113:-0.004500113;0.995:0:-0.05759301:-0.05759301");
			fadeInAngle = Common.CurveDeserealize("0:-0.7:-0.004500113:-0.004500113;0.8:0:-0.05759301:-0.05759301");
			fadeInScale = Common.CurveDeserealize("0:0.9:0.2159586:0.2159586;0.8:1:-0.0006584069:-0.0006584069");

			AtlasSprite backgroundTexture = shared["screen.shader"];
			AtlasSprite mask = shared["screen.shader.mask"];

			SetTexture(backgroundTexture.texture, backgroundTexture.uv, new Vector2(100f, 70f), Vector2.zero);
			// The backdrop is drawn through a stencil built from the mask sprite and projected
			// over the whole screen.
			Render_Mask(RMode_Mask.stensil)
				.SetStencilTexture(backgroundTexture.texture)
				.SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
				.SetStencilSegments(mask.uv);
			Style("width:100%;height:100%;z-index:50;");

			AppendToRoot();

			window = new TexturedRect().Style("height:0.52sh;width:100%;top:0.4sh;color:#222;").AppendTo(this) as TexturedRect;
			windowRotation = PerspectiveParams.identity;
			windowRotation.pivot = new Vector2(Screen.width / 2, Screen.height / 2);
			windowRotation.zFactor = 0.35f;


			backgroundTexture = shared["window.background"];
			mask = shared["window.container.fade"];

			container = new TileTextureRect()
				.SetTexture(backgroundTexture.texture, backgroundTexture.uv, new Vector2(0.75f, 0.0842f) * Screen.height, Vector2.zero)
				.Style("width:100%;height:100%;pixel-correction:0.096,0,0,0#sh;")
				.AppendTo(window) as TileTextureRect;
			// Update moves this stencil projection every animation frame, sweeping the container's
			// fade across the screen.
			container.Render_Mask(RMode_Mask.stensil)
				.SetStencilTexture(backgroundTexture.texture)
				.SetStencilProjection(new Vector4(0, 0, Screen.width, Screen.height))
				.SetStencilSegments(mask.uv)
				.SetStencilFade(0, 1f);

			header = new TexturedRect()
				.SetSprite(shared["window.header"], SpriteSetMode.textureAndSize)
				.Style("width:100%;").AppendTo(window) as TexturedRect;

			bottomBorder = new TexturedRect()
				.Style("width:100%;height:2px;bottom:0px;z-index:10;color:#fff0;")
				.AppendTo(window);

			bottomGlow = new TexturedRect()
				.SetSprite(shared["window.glow.down"], SpriteSetMode.textureAndSize)
				.Style("width:100%;height:0.1sh;top:100%;").SetOuter(true)
				.AppendTo(window) as TexturedRect;

			upGlow = new TexturedRect()
				.SetSprite(shared["window.glow.up"], SpriteSetMode.textureAndSize)
				.Style("width:100%;height:0.1sh;bottom:100%;").SetOuter(true)
				.AppendTo(window) as TexturedRect;

			escapeEventBinded = true;
			// The flag is cleared before Close, so Close skips its PopEscapeAction for this
			// handler. Returning true marks the escape press as handled.
			Env.current.PushEscapeAction(() => {
				Helpers.PlayClickSound(SoundActionID.escapeButton);
				escapeEventBinded = false;
				Close();
				return true;
			});
		}

		public TileTextureRect container { get; protected set; }

		public virtual void Close()
		{
			if (closed) return;

			if (escapeEventBinded) {
				Env.current.PopEscapeAction();
				escapeEventBinded = false;
			}

			closed = true;
			routine = Routine.fadeOut;
			// Fade-out always counts down from full progress, so closing during the entrance jumps
			// to the fully shown frame first.
			routineProgress = 1;
			if (onDesapear != null) onDesapear();
		}

		public override void Remove()
		{
			base.Remove();

			if(escapeEventBinded) {
				Env.current.PopEscapeAction();
				escapeEventBinded = false;
			}
		}

		public override void Update()
		{
			base.Update();

			if(!inited) {
				inited = true;
				// Runs once, on the first Update, before any perspective rotation is applied to
				// the panel.
				window.PrepareToPerspective();
			}

			switch(routine) {
				case Routine.fadeIn:
					// At 1.5 per second a full fade takes about 0.67 s. Progress is clamped at 1
					// and the routine switches to idle, after which Update changes nothing here.
					routineProgress += Time.deltaTime*1.5f;

					if(routineProgress >= 1) {
						routineProgress = 1;
						routine = Routine.idle;
					}

					float left = 0.25f + fadeInTopOffset.Evaluate(routineProgress);

					window.top = new Unit(left, SUnit.screenHeight);
					// The panel tint reaches at most 0.4 alpha, at full progress.
					window.color = new Color(0.13f, 0.13f, 0.13f, routineProgress*0.4f);

					Color selfTintColor = new Color(1, 1, 1, routineProgress);

					header.color = selfTintColor;
					bottomGlow.color = selfTintColor;
					upGlow.color = selfTintColor;

					bottomBorder.color = new Color(0.388f, 0.733f, 0.87f, routineProgress);

					windowRotation.angle.x = fadeInAngle.Evaluate(routineProgress);
					windowRotation.scale = fadeInScale.Evaluate(routineProgress);


					window.SetPerspectiveRotation(windowRotation);


					float containerWidth = container.v2Size.y;
					Vector2 position = container.v2Position;

					// Sweeps the stencil's x from -2w at progress 0 to Screen.width at progress 1,
					// where w is the container height, which also sets the stencil size. For
					// example, with w = 100 on a 1000 px screen, progress 0.5 gives
					// (1000+200)*0.5-200 = 400.
					position.x = ((Screen.width + containerWidth*2)*routineProgress) - containerWidth*2;
					container.SetStencilProjection(new Vector4(position.x, position.y, containerWidth*2f, containerWidth));
					// The backdrop's stencil fade bounds run from (0.95, 1.1) at progress 0 to
					// (-0.15, 0) at progress 1.
					SetStencilFade(0.95f - 1.1f*routineProgress, 1.1f - 1.1f*routineProgress);


					Vector2 v = v2Position;
					break;

				case Routine.fadeOut:
					routineProgress -= Time.deltaTime*1.5f;

					if(routineProgress <= 0) {
						routineProgress = 0;
						routine = Routine.idle;
						// Removal is deferred until after the current update, and the method
						// returns, so no element is changed again this frame.
						LanteTra.Application.ExecuteAfterUpdate(Remove);
						return;
					}

					left = 0.25f + fadeInTopOffset.Evaluate(routineProgress);

					window.top = new Unit(left, SUnit.screenHeight);
					window.color = new Color(0.13f, 0.13f, 0.13f, routineProgress*0.4f);

					selfTintColor = new Color(1, 1, 1, routineProgress);

					header.color = selfTintColor;
					bottomGlow.color = selfTintColor;
					upGlow.color = selfTintColor;

					bottomBorder.color = new Color(0.388f, 0.733f, 0.87f, routineProgress);

					windowRotation.angle.x = fadeInAngle.Evaluate(routineProgress);
					windowRotation.scale = fadeInScale.Evaluate(routineProgress);


					window.SetPerspectiveRotation(windowRotation);


					containerWidth = container.v2Size.y;
					position = container.v2Position;

					position.x = ((Screen.width + containerWidth*2)*routineProgress) - containerWidth*2;
					container.SetStencilProjection(new Vector4(position.x, position.y, containerWidth*2f, containerWidth));
					SetStencilFade(0.95f - 1.1f*routineProgress, 1.1f - 1.1f*routineProgress);


					v = v2Position;
						break;
			}
		}
	}
}
