/*
 * Builds one tile of the storage menu for a partition: a sprite, a title strip under the tile, a
 * border and a hidden attention badge. Tapping the boosters or chests tile opens its menu through
 * the garage GUI when toolkit changes are allowed. The resources tile is drawn desaturated and
 * does nothing on tap. Tiles start hidden and show through Apear, which runs the overridden
 * FadeIn.
 */
using System;
using LanteTra.UI;
using UnityEngine;
using DB.GUI.Garage.Storage;
using LanteTra;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Garage.Storage
{
	///<summary>Выборщик раздела в меню хранилища</summary>
	public class PartitionSelector : TexturedRect
	{
		private Border border;
		private TexturedRect titleHolder;
		private TexturedRect attentionSign;
		private StoragePartition partition;
		private Label title;
		private StorageTB storeTB;

		///<summary>Конструктор выборщика раздела в меню хранилища</summary>
		///<param name="partition">Партиция</param>
		///<param name="storeTB">Меню хранилища</param>
		public PartitionSelector (StoragePartition partition, StorageTB storeTB)
		{
			this.partition = partition;
			this.storeTB = storeTB;
			var atlas = Atlas.Get ("storage");
			top = new Unit (0.2131f, SUnit.screenHeight);
			var borderSprite = atlas ["partition.border"];
			border = new Border (new Unit (4)) .SetSprite (borderSprite, new Unit (4)) .Style("width:100%;height:100%;pixel-correction:-2;z-index:30;") .SetOuter (true) .IgnoreEvents (true) .AppendTo (this) as Border;
			// The title strip starts below the tile by its own height, so FadeIn can slide it up
			// to bottom 0.
			titleHolder = new TexturedRect () .Style("width:100%;height:0.1013sh;color:#000;bottom:-0.1013sh;") .AppendTo (this) as TexturedRect;
			title = new Label (new Unit (0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top) .Style ("width:100%;height:0.1026sh;top:0.014sh;") .AppendTo (titleHolder) as Label;

			// The badge stays hidden until ShowAttention is called.
			attentionSign = new TexturedRect () .SetSprite (atlas ["partition.sign"]) .Style ("right:-0.025sh;top:-0.025sh;z-index:35;") .Hide () .SetOuter (true) .AppendTo (this) as TexturedRect;

			switch (partition) {
			case StoragePartition.boosters:
				SetSprite (atlas ["partition.boosters"]);
				title.SetText (Localization.GetString ("storage.partition.boosters"));
				break;
			case StoragePartition.chasts:
				SetSprite (atlas ["partition.chest"]);
				title.SetText (Localization.GetString ("storage.partition.chest"));
				break;
			case StoragePartition.resources:
				SetSprite (atlas ["partition.resources"]);
				title.SetText (Localization.GetString ("storage.partition.resources")) .Style ("color:#aaa;");
				// Removes saturation from the resources tile and its border so they read as greyed
				// out.
				Render_Correction (RMode_Correction.saturation) .Style ("color:#bbb;saturation:0;");
				border.Render_Correction (RMode_Correction.saturation) .Style ("color:#bbb;saturation:0;");
				break;
			}

			OnTap (TapAction);
			Hide();
		}

		private void TapAction (Element sender, LanteTra.UI.Event evnt)
		{
			var owner = Environments.OwnerGarage.current;
			
			switch (partition) {
			case StoragePartition.boosters:
				if (owner.garageGUI.allowToolkitChange)
					owner.garageGUI.PushToolkit (new Storage.Boosters.BoostersTB (owner));
				break;
			
			case StoragePartition.chasts:
				if (owner.garageGUI.allowToolkitChange)
					owner.garageGUI.PushToolkit (new Storage.Chests.ChestsTB (owner));
				break;
			
			case StoragePartition.resources:
				break;
			
			}
		}

		/// <summary>
		/// One value drives every part. For Apear's 0.3, the border gets 0.3, the title 0.24, and
		/// the strip's slide and darkening to 0.8 alpha about 0.4.
		/// </summary>
		public override Element FadeIn (float delay, Action cb = null)
		{
			border.FadeIn (delay);
			title.FadeIn (delay * 0.8f);
			titleHolder.Animate (delay * 1.33f, CurvesPrefab.smoothStop, new Animations.Color (new Color (0, 0, 0, 0.8f)), new Animations.Bottom (0));
			return base.FadeIn (delay, cb);
		}

		public void ShowAttention()
		{
			attentionSign.Show();
		}

		public void Apear ()
		{
			FadeIn (0.3f);
		}
	}
	

}
