/*
 * Builds a full-screen premium shop over a frozen capture of the last rendered frame, with four
 * partition tabs (gold, silver, resources, chests) and one visible partition at a time. The
 * constructor loads bundles, locks the shop atlas, pushes a GUI root, registers an escape action
 * and stops camera rendering; Remove undoes each of these, so the two must stay paired. A static
 * instance lets OpenShop switch partitions on an open shop instead of building a second one.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.PremiumShop
{
	public class Shop : TexturedRect
	{
		private Camera3D camera;

		private TileTextureRect container;
		private PartitionSelector[] selectors;
		private Partition[] partitions;
		private Element partitionContainer;

		private Partition currentPartition;

		public Shop(ShopPartition partition)
		{
			BundleManager.LoadBundle("textures/gui/bmp_shop", "shop");
			BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big");
			BundleManager.LoadBundle("textures/gui/bmp_chest", "bmp_chests", null, false);

			// PushRoot runs before any element is built, so the AppendToRoot calls below,
			// including the top bar's, land on the shop's root, which Remove pops.
			LanteTra.UI.GUI.active.PushRoot();
			camera = Environment.current.GetCamera();

			Environment.current.PushEscapeAction(EscapeAction);

			var atlas = Atlas.LockTemporary("texture/gui/atlas/shop/", "shop");
			new ShopTopBar();
			// The captured frame becomes this rect's background, and rendering stays stopped until
			// Remove calls ContinueRendering.
			var screenTexture = camera.CaptureScreenAndStopRendering();

			SetTexture(screenTexture)
				.Style("width:100%;height:100%;pixel-correction:1;")
				.AppendToRoot();

			var sharedAtlas = Atlas.Get("shared");
			var screenSprite = sharedAtlas["screen.shader"];
			this.container = new TileTextureRect()
				.SetTexture(screenSprite.texture, screenSprite.uv, new Vector2(100f, 70f), Vector2.zero)
				.Style("width:100%;height:100%;z-index:10;")
				.AppendTo(this)
				as TileTextureRect;

			var container = new LanteTra.UI.Rect()
				.Style("color:#fff1;width:1.3157sh;height:100%;center:0px;pixel-correction:0.0947,0,0.0118,0#sh;")
				.AppendTo(this.container);

			var back = new TexturedRect()
				.Style("color:#000000f0;height:100%;width:0.9328sh;right:0px;")
				.AppendTo(container);

			var border = new Border(0.0039f.screenHeight())
				.Style("color:#283236;width:100%;height:100%;z-index:10;")
				.IgnoreEvents()
				.AppendTo(back);

			this.partitionContainer = new LanteTra.UI.Rect()
				.Style("width:100%;height:100%;pixel-correction:0.0026#sh;z-index:1;")
				.AppendTo(back);

			// partitionIDs and partitions must keep the same order, because index i pairs each
			// selector with its partition.
			var partitionIDs = new ShopPartition[]
			{
				ShopPartition.gold,
				ShopPartition.silver,
				ShopPartition.resources,
				ShopPartition.chests
			};
			this.selectors = new PartitionSelector[partitionIDs.Length];
			this.partitions = new Partition[]
			{
				new GoldPartition(this),
				new SilverPartition(this),
				new ResourcePartition(this),
				new ChestPartition(this)
			};

			const float step = 0.225F;
			for (int i = 0; i < partitionIDs.Length; ++i)
			{
				var id = partitionIDs[i];
				var selected = (id == partition);
				var selector = new PartitionSelector(id, this, selected).AppendTo(container) as PartitionSelector;
				this.selectors[i] = selector;

				// With step 0.225 sh, tabs 0 and 1 sit at top 0 and 0.225 sh, and tabs 2 and 3 at
				// bottom 0.225 and 0 sh.
				if (i < 2) selector.top = new ScreenHeight(i * step);
				else selector.bottom = new ScreenHeight((3 - i) * step);


				var pt = this.partitions[i];
				pt.AppendTo(this.partitionContainer);
				if (selected)
				{
					pt.Activation();
					this.currentPartition = pt;
				}
				else
				{
					pt.Deactivation();
				}
			}
		}

		public void SetPartition(ShopPartition partition)
		{
			foreach (var s in this.selectors)
			{
				if (s.partition == partition) s.Select();
				else s.Deselect();
			}

			// The old partition is deactivated before the search; if no ID matches, nothing is
			// activated and currentPartition keeps its old value.
			this.currentPartition.Deactivation();
			foreach (var p in this.partitions)
			{
				if (p.partitionID == partition)
				{
					this.currentPartition = p;
					p.Activation();
					break;
				}
			}
		}

		private bool EscapeAction()
		{
			Remove();
			return true;
		}

		override public void Remove()
		{
			base.Remove();
			// Clearing the static only when it is this instance lets the next OpenShop build a
			// fresh shop.
			if (current == this) current = null;

			Atlas.UnlockTemporary("shop");
			BundleManager.UnloadBundle("shop");
			BundleManager.UnloadBundle("icon_big");
			BundleManager.UnloadBundle("bmp_chests");
			LanteTra.UI.GUI.active.PopRoot();
			camera.ContinueRendering();
		}

		private static Shop current;

		public static void OpenShop(ShopPartition partition)
		{
			// The constructor never sets current, so the new instance is recorded here after it is
			// built.
			if (current != null) current.SetPartition(partition);
			else current = new Shop(partition);
		}
	}
}
