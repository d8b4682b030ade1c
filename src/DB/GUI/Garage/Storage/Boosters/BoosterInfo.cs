/*
 * Shows a full-screen window for one booster with its card, name and description. When the booster
 * has a recipe, the window also shows the crafted result, the first required material and a create
 * button priced in silver. A create tap checks the recipe, the silver and every material before
 * changing anything. It then adds one booster, spends the silver and materials, and starts a
 * three-phase card animation that Update advances each frame through currentRoutine. An escape
 * action pushed on construction raises onClosed and removes the window.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Boosters;
using DB.Progress;
using DB.GUI.Popup;
using LanteTra.Math;

namespace DB.GUI.Garage.Storage.Boosters
{
	public class InfoWindow : LanteTra.UI.Rect
	{
		Atlas boostersAtlas;

		Element titleHolder;
		BoosterBig bigBooster;
		Label boosterTitle;
		Label boosterDesc;
		Label createLabel;

		/// <summary>
		/// Set while the escape action pushed in the constructor is still bound, and tells Remove
		/// whether to pop it.
		/// </summary>
		bool escapeHandleBinded;
		CreateButton createButton;
		AnimationCurve angleByProgress;
		Booster booster;
		BoosterSmall resultBooster;
		BoosterSmall resourceSlot;
		Routine currentRoutine;
		float routineProgress;

		enum Routine { idle, CreatePhase_1, CreatePhase_2, CreatePhase_3 }

		public event Action onClosed;

		public InfoWindow (Booster booster)
		{
			boostersAtlas = Atlas.Get ("boosters");
			
			AppendToRoot () .Style ("width:100%;height:100%;z-index:50;");
			var panel = new StretchHorizontal (new Unit (0.1302f, SUnit.screenHeight)) .SetSprite (boostersAtlas ["select.header.back"], new Unit (99)) .Style ("width:1.27sh;top:0.225sh;z-index:10;center:0px;height:0.217sh;") .AppendTo (this);
			new StretchHorizontal (new Unit (0.1302f, SUnit.screenHeight)) .SetSprite (boostersAtlas ["select.header.line"], new Unit (99)) .Style ("width:100%;height:0.0039sh;") .AppendTo (panel);
			titleHolder = new TexturedRect () .SetSprite (boostersAtlas ["select.header.title"]) .Style("left:0.2302sh;top:0.0078sh;width:0.9342sh;height:0.0684sh;") .AppendTo (panel);
			bigBooster = new BoosterBig () .Style ("left:0.0289sh;top:0.0118sh;") .AppendTo (panel) as BoosterBig;
			boosterTitle = new Label (new Unit (0.06f, SUnit.screenHeight), TextAlign.left, TextVAlign.top) .SetText (string.Empty) .SDF_Effect_Stroke (Color.black, 0.2f, 0.8f) .SetColorFilling (Color.white, new Color (0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient) .SDF_SetThreshold (0.04f, 0.5f) .Style ("width:100%;height:0.07sh;top:-0.004sh;left:0.04sh;") .AppendTo (titleHolder) as Label;
			boosterDesc = new Label (new Unit (0.046f, SUnit.screenHeight), TextAlign.left, TextVAlign.top) .SetText (string.Empty) .SDF_SetThreshold (0.13f, 0.5f) .SetColorFilling (Color.white, FontColorFilling.solid) .SetLineHeight (0.9f) .Style ("width:0.98sh;height:0.1118sh;top:0.0828sh;left:0.25sh;") .AppendTo (panel) as Label;
			createLabel = new Label (new Unit (0.055f, SUnit.screenHeight), TextAlign.center, TextVAlign.top) .SetText (string.Empty) .SDF_SetThreshold (0.08f, 0.5f) .SetLineHeight (0.9f) .Style ("width:0.98sh;height:0.1118sh;center:0px;") .AppendTo (this) as Label;
			createButton = new CreateButton (CreateButtonTap) .Style ("center:0px;bottom:0.0394sh;") .AppendTo (this) as CreateButton;
			SetBoosterInfo (booster);
			escapeHandleBinded = true;

			// The handler clears escapeHandleBinded before calling Remove, so Remove does not pop
			// the escape stack a second time.
			LanteTra.Environment.current.PushEscapeAction (() => { 
				if (onClosed != null) onClosed ();
				escapeHandleBinded = false;
				Remove ();
				return true;
			});
			angleByProgress = Common.CurveDeserealize ("0:0:0.5358475:0.5358475;0.5:0.2:1.789857E-07:1.789857E-07;0.9990079:1.192093E-07:0:0");
		}

		void CreateButtonTap ()
		{
			// Taps are ignored while any animation phase runs. Every check returns before any
			// value changes, so a refused craft leaves silver and boosters as they were.
			if (currentRoutine != Routine.idle) return;
			Debug.Log ("Tap Action!");
			var recipe = booster.recipe;
			if (!recipe.available) {
				DevTools.Report ("Booster " + booster.id + " have not recipe", string.Empty, ReportLevel.warning);
				return;
			}
			// The popup gets the shortfall, so a recipe costing 500 with 320 silver held opens it
			// with 180.
			if (recipe.silver > PlayerState.silver) {
				new NeedMoreSilver (recipe.silver - PlayerState.silver);
				return;
			}
			for (int i = 0; i < recipe.material.Length; ++ i) {
				var material = recipe.material [i];
				if (material.count > Booster.GetBooster (material.id).count) {
					Debug.Log ("Недостаточно исходного бустера");
					return;
				}
			}
			//Начинаем процесс создания.
			booster.Increment (1);
			// Silver is taken through AddSilver with a negative amount, tagged as booster crafting
			// spending.
			PlayerState.AddSilver (-recipe.silver, CurrencyStream.out_booster_craft);
			for (int i = 0; i < recipe.material.Length; ++ i) {
				var material = recipe.material [i];
				Booster.GetBooster (material.id).Decrement (material.count);
			}
			
			Debug.Log ("Создали!!");
			BeginCreateAnimation ();
		}

		/// <summary>
		/// The recipe branch builds the result and material slots and prices the button. The other
		/// branch shows a grey label lower on screen and disables the button.
		/// </summary>
		void SetBoosterInfo (Booster booster)
		{
			this.booster = booster;
			bigBooster.Show();
			titleHolder.Show();
			boosterTitle.SetText (Localization.GetString ("booster.name." + (int)booster.id));
			boosterDesc .SetAlign (TextAlign.left) .SetText (Localization.GetString ("booster.desc." + (int)booster.id)) .Style ("width:0.98sh;height:0.1118sh;top:0.0828sh;left:0.25sh;");
			bigBooster.SetBooster (booster) .SetCount (booster.count);
			var recipe = booster.recipe;

			if (recipe.available) {
				createLabel.SetText (Localization.GetString ("storage.boosters.recipe"));
				createLabel.color = Color.white;
				createLabel.top = new Unit (0.5f, SUnit.screenHeight);
				var storage = Atlas.Get ("storage");
				var front = new TexturedRect () .SetSprite (storage ["booster.create"]) .Style ("center:0px;bottom:0.2776sh;") .AppendTo (this);
				resultBooster = new BoosterSmall (booster, null) .SetCount (1) .Style ("center:0.1578sh;bottom:0.2355sh;") .AppendTo (this) as BoosterSmall;
				// Only the first material of the recipe is shown, with the required count next to
				// the count held.
				var material = recipe.material [0];
				var slot = Booster.GetBooster (material.id);
				resourceSlot = new BoosterSmall (slot, null) .SetCount (material.count, slot.count) .Style ("center:-0.1578sh;bottom:0.2355sh;") .AppendTo (this) as BoosterSmall;
				createButton.SetLabelText (string.Format (Helpers.numberFormat, "{1}   <* e:silver.huge;></> {0:N}", recipe.silver, Localization.GetString ("storage.boosters.create")));
			} else {
				createLabel.SetText (Localization.GetString ("storage.boosters.elemenal"));
				createLabel.color = new Color (0.7f, 0.7f, 0.7f);
				createLabel.top = new Unit (0.61f, SUnit.screenHeight);
				createButton.Disable (true);
			}

		}

		public override void Remove ()
		{
			base.Remove ();
			if (escapeHandleBinded) {
				LanteTra.Environment.current.PopEscapeAction ();
			}
			escapeHandleBinded = false;
		}

		/// <summary>
		/// Starts phase 1 from zero progress and prepares the result card for the perspective
		/// rotation that Update applies.
		/// </summary>
		void BeginCreateAnimation ()
		{
			currentRoutine = Routine.CreatePhase_1;
			routineProgress = 0;
			resultBooster.PrepareToPerspective ();
		}

		public override void Update()
		{
			base.Update();
			routineProgress += Time.deltaTime;

			// Phase 1 runs 0.5 s because its progress is doubled, phase 2 waits 0.3 s and phase 3
			// runs 0.5 s before the window returns to idle. Idle holds routineProgress at zero so
			// a new craft starts fresh.
			switch (currentRoutine) {
			case Routine.idle:
				routineProgress = 0;
				break;

			case Routine.CreatePhase_1:
				var progress = routineProgress * 2;
				// At the end of phase 1 the result card, big card and material slot are refreshed,
				// so the new counts appear mid-animation even though the stock changed at the tap.
				if (progress >= 1) {
					routineProgress = 0;
					progress = 1;
					currentRoutine = Routine.CreatePhase_2;
					resultBooster.SetCount (booster.count);
					bigBooster.SetCount (booster.count);
					var recipe = booster.recipe;
					var material = recipe.material [0];
					var slot = Booster.GetBooster (material.id);
					resourceSlot.SetCount (material.count, slot.count);
				}
				// The angle comes from the curve built in the constructor, scaled by 1.3. The
				// scale is 1 plus a Hermite term weighted by 0.25.
				var angle = angleByProgress.Evaluate (progress) * 1.3f;
				
				var perspectiveresultBooster = resultBooster.SetPerspectiveRotation (new PerspectiveParams (resultBooster.v2Position + resultBooster.v2Size * 0.5f, new Vector2 (angle, angle), 0.75f, 1f + Interpolation.HermiteCubicSimple (1, 0, progress) * 0.25f));
				break;

			case Routine.CreatePhase_2:
				if (routineProgress >= 0.3f) {
					routineProgress = 0;
					currentRoutine = Routine.CreatePhase_3;
				}
				break;

			case Routine.CreatePhase_3:
				var progress2 = routineProgress * 2;
				if (progress2 >= 1) {
					currentRoutine = Routine.idle;
					progress2 = 1;
				}
				// Phase 3 sets the angle to zero and the scale to 1.25 minus the same weighted
				// Hermite term.
				var perspectiveresultBooster2 = resultBooster.SetPerspectiveRotation (new PerspectiveParams (resultBooster.v2Position + resultBooster.v2Size * 0.5f, new Vector2 (0, 0), 0.75f, 1.25f - Interpolation.HermiteCubicSimple (1, 0, progress2) * 0.25f));
				break;


			}
		}

	}

	/// <summary>
	/// Round create button with a larger label font and a fixed size of 0.5 by 0.1315 screen
	/// heights. Its tap runs the action given to the constructor.
	/// </summary>
	public class CreateButton : ButtonShared
	{
		public CreateButton (Action tapAction) : base (Localization.GetString ("storage.boosters.create"), tapAction, TextureSprite.roundBig)
		{
			label.SetFontSize (new Unit (0.065f, SUnit.screenHeight)) .SetEmbedProcess (Helpers.DescIconDrow_65) .Style ("top:0.023sh;height:0.09sh;");
			width = new Unit (0.5f, SUnit.screenHeight);
			height = new Unit (0.1315f, SUnit.screenHeight);
		}
	}
}
