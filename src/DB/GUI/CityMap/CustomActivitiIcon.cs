/*
 * Draws a map marker whose look the caller fixes: a pin, a background holding one atlas sprite
 * named by iconName, and a title label. Tapping it forwards to a caller-supplied action.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Activty;
using DB.Environments;

namespace DB.GUI.CityMap
{
    public class CustomActivitiIcon: ActivitiIcon
	{
		private TexturedRect pin;
		private TexturedRect icon;
		private TexturedRect background;
		private Label label;
		private DB.Activty.Region region;
		/// <summary>
		/// Optional; TapAction skips it when null.
		/// </summary>
		private System.Action tapAction;

		public CustomActivitiIcon(
			DB.Activty.Region region,
			Activity activity,
            string iconName,
            string iconTitle,
            System.Action tapAction
		) : base(activity)
		{
			this.Style("width:0.2368sh;height:0.28sh;top:0.08sh;right:0px;");
            this.tapAction = tapAction;
			this.region = region;
			this.activity = activity;
			Atlas mapAtlas = MapViewNew.mapAtlas;

			this.label = new Label(
				new Unit(0.047f, SUnit.screenHeight),
				TextAlign.center,
				TextVAlign.top)
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f), 0.1f, 0.33f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
				.Style("width:100%;height:0.045sh;bottom:0.24sh;")
				.AppendTo(this) as Label;

			this.pin = new TexturedRect()
				.SetSprite(mapAtlas["activity.pin"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0px;bottom:0px;")
				.AppendTo(this) as TexturedRect;
			this.background = new TexturedRect()
				.SetSprite(mapAtlas["activity.background"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0px;bottom:0.08sh;")
				.AppendTo(this) as TexturedRect;

            // The background and the label must exist before these calls, because SetIcon appends
            // into the background and SetRaceName writes to the label.
            SetIcon(iconName);
            SetRaceName(iconTitle);

			PrepareToPerspective();
			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.9f);
			iconPerspectiveAnglesKoef = new Vector2(0.24f, 0.6f);
		}

		public override void TapAction()
		{
			base.TapAction();
			if(tapAction!=null) tapAction();
		}

		protected void SetRaceName(string name)
		{
			label.SetText(name);
		}

        /// <summary>
        /// Appends a new child sprite to the background on each call rather than resprite the
        /// existing icon, so calling it again stacks sprites; the constructor is its only caller
        /// here.
        /// </summary>
        protected void SetIcon(string iconName)
        {
			Atlas mapAtlas = MapViewNew.mapAtlas;
            icon = new TexturedRect()
                .SetSprite(mapAtlas[iconName], SpriteSetMode.textureAndSize, 0, 0)
                .Style("center:0px;middle:0px;")
                .AppendTo(background) as TexturedRect;
        }

		/// <summary>
		/// Adds nothing to the base per-frame work.
		/// </summary>
		public override void Update()
		{
			base.Update();
		}
	}
}
