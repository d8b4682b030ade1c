/*
 * Shows one toast banner at a time at the top of the screen and queues further requests until the
 * current one closes. Create either builds a toast right away, locking the toast atlas and setting
 * the static buisy flag, or enqueues the text and icon. Tapping a toast's close area runs the
 * slide-out animation, which is handed Remove. Remove then calls CheckQueue, which shows the next
 * queued toast or, when the queue is empty, unlocks the atlas and clears the flag.
 */
using System.Collections;
using System.Collections.Generic;

using LanteTra.Tools.Unity;
using LanteTra.UI;

using UnityEngine;

using Action = System.Action;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI {
	public class ToastMessage : TileTextureRect {
		struct QueueElement {
			public string mainText;
			public ToastIcon icon;

			public QueueElement(string mainText, ToastIcon icon) {
				this.mainText = mainText;
				this.icon = icon;
			}
		}


		/// <summary>
		/// Pending toasts shared by all instances. Entries are added only while buisy is set, and
		/// CheckQueue takes them out first in, first out.
		/// </summary>
		private static Queue<QueueElement> queue = new Queue<QueueElement>(10);
		private static bool buisy;

		private Atlas atlas;
		private Label mainText;
		private Element closeArea;

		/// <summary>
		/// Duration in seconds of the slide-in, the slide-out and the fades of the children.
		/// </summary>
		private const float timing = 0.4f;


		protected ToastMessage(string mainText, ToastIcon chests) {
			atlas = Atlas.Get("toast");
			AtlasSprite back = atlas["toast.back"];
			float oneScreenHeight = LanteTra.UI.GUI.active.screenHeight;

			// The tile size is scaled by the screen height, so the background tiles in the same
			// proportion at any resolution.
			SetTexture(back.texture,
				back.uv, new Vector2(0.1184f, 0.1763f)*oneScreenHeight, Vector2.zero);

			this.mainText = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(mainText, false).SDF_SetThreshold(0.03f, 0.5f)
				.SetColorFilling(new Color(0.972f, 0.949f, 0.65f), FontColorFilling.solid)
				.Style("width:100%;height:100%;pixel-correction:0,0.17,0,0.17#sh;top:0.01sh;")
				.AppendTo(this) as Label;

			// Slides the banner down to top 0 while fading it from transparent to opaque. With the
			// -0.17sh top set at the end of the constructor, the banner enters from above the
			// screen.
			Animate(timing, CurvesPrefab.smoothStop,
				new Animations.Top(0), new Animations.Color(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1)));


			closeArea = new LanteTra.UI.Rect().Style("width:0.1315sh;height:0.1315sh;right:0px;").AppendTo(this)
				.OnTap((s, e) => RemoveToast());
			new TexturedRect().SetSprite(atlas["button.close"], SpriteSetMode.textureAndSize)
				.Style("right:0.0289sh;middle:-0.01sh;").AppendTo(closeArea);

			Element iconRect = (new TexturedRect()
				.Style("color:#d9d9d9;width:0.1315sh;height:0.1315sh;").AppendTo(this));
			// Picks the icon sprite for the requested kind. A value not listed here leaves the
			// icon frame empty.
			switch(chests) {
				case ToastIcon.upgrades:
					new TexturedRect().SetSprite(atlas["icon.upgrades"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;").AppendTo(iconRect);
					break;
				case ToastIcon.chests:
					new TexturedRect().SetSprite(atlas["icon.chest"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;").AppendTo(iconRect);
					break;
				case ToastIcon.resource:
					new TexturedRect().SetSprite(atlas["icon.resource"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;").AppendTo(iconRect);
					break;
				case ToastIcon.quest:
					new TexturedRect().SetSprite(atlas["icon.upgrades"], SpriteSetMode.textureAndSize)
						.Style("center:0px;middle:0px;").AppendTo(iconRect);
					break;
			}

			FadeInChildrenRecursively(timing);
			Style("top:-0.17sh;z-index:200;width:100%;height:0.1763sh;").AppendToRoot();
		}

		public static void Create(string mainText, ToastIcon chests) {
			if (!buisy) {
				// The atlas stays locked across a whole run of queued toasts. Only CheckQueue
				// unlocks it, once the queue is empty.
				Atlas.LockTemporary("texture/gui/atlas/toast/", "toast");
				new ToastMessage(mainText, chests);
				buisy = true;
			}
			else queue.Enqueue(new QueueElement(mainText, chests));
		}

		static void CheckQueue() {
			if (queue.Count > 0) {
				QueueElement c = queue.Dequeue();
				new ToastMessage(c.mainText, c.icon);
			}
			else {
				Atlas.UnlockTemporary("toast");
				buisy = false;
			}
		}

		private void RemoveToast() {
			// Reverses the entrance back to -0.17sh and fades out. Remove is passed to the
			// animation, so the element is removed and the queue advances when the animation runs
			// it.
			Animate(timing, CurvesPrefab.smoothStart, Remove, new Animations.Top(-0.17f), new Animations.Color(Color.white, new Color(1, 1, 1, 0)));
			FadeOutChildrenRecursively(timing);
		}

		public override void Remove() {
			base.Remove();
			CheckQueue();
		}
	}
}
