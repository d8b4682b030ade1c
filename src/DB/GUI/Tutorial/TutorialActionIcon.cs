/*
 * Draws animated hand icons for tutorial steps, each a zero-size rect at z-index 150 that
 * generates no events and holds one sprite from the tutorial atlas.
 */
namespace DB.GUI.Tutorial
{
	using LanteTra.UI;
	using Animations = LanteTra.UI.Animations;

	public abstract class ActionIcon : Rect
	{
		protected Atlas atlas;
		protected TexturedRect icon;

		protected ActionIcon()
		{
			style = "width:0px;height:0px;z-index:150;";
			atlas = Atlas.Get("tutorial");
			icon = new TexturedRect().SetOuter(true).Style(
				"left:0sh;top:0sh;").AppendTo(this) as TexturedRect;
			notGeneratingEvent = true;
			icon.notGeneratingEvent = true;
			AppendToRoot();
		}
	}

	public class Action_Tap : ActionIcon
	{
		private bool taped;
		private float stateTime;

		public Action_Tap()
		{
			icon.SetSprite(atlas["action_tap_hold"], SpriteSetMode.textureAndSize);
		}

		/// <summary>
		/// Swaps between the hold and press sprites every 0.75 s.
		/// </summary>
		public override void Update()
		{
			base.Update();
			stateTime += UnityEngine.Time.deltaTime;

			if (stateTime > 0.75f)
			{
				stateTime = 0f;
				taped = !taped;
				icon.SetSprite(atlas[taped ? "action_tap_press" : "action_tap_hold"], SpriteSetMode.textureAndSize);
			}
		}
	}

	public class Action_DragRight : ActionIcon
	{
		private bool taped;
		private float stateTime;

		public Action_DragRight()
		{
			icon.SetSprite(atlas["action_tap_hold"], SpriteSetMode.textureAndSize).Style(string.Empty);
		}

		/// <summary>
		/// Every 0.9 s toggles the pressed state; on press the icon animates to left -0.2 over 0.8,
		/// and on release back to 0. After removal, the removed check stops further sprite and
		/// animation changes.
		/// </summary>
		public override void Update()
		{
			base.Update();
			stateTime += UnityEngine.Time.deltaTime;

			if (stateTime > 0.9f)
			{
				if (removed)
					return;
				stateTime = 0f;
				taped = !taped;
				icon.SetSprite(atlas[taped ? "action_tap_press" : "action_tap_hold"], SpriteSetMode.textureAndSize);
				if (taped)
				{
					icon.Animate(0.8f,
						new Animations.Left(-0.2f));
				}
				else
				{
					icon.Animate(0.8f,
						new Animations.Left(0f));
				}
			}
		}
	}
}
