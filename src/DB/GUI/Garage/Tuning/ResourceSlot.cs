/*
 * A panel that shows one required resource as an icon, a "have/need" count, and a tint and border.
 * These depend on whether the owned count, or failing that the craftable count, covers the need.
 * Appear and Desappear only set a routine; Update advances it by 7 per second, fading alpha and a
 * perspective tilt, and the fade-out ends in Hide. Count changes for its own resource id refresh
 * the display; a tap plays a click and calls the owner's callback.
 */
using UnityEngine;
using System;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Tuning
{
    public class ResourceSlot : Panel
    {
        enum Routine {idle, fadeIn, fadeOut}
        float routineProgress;
        Routine routine;

        TexturedRect iconRect;
        Label countLabel;

        Border border;
        Border borderCraft;

		Action<ResourceSlot> onTapAction;
		/// <summary>
		/// True when either the owned count or the craft count covers the need. Fade-in uses it to
		/// pick a green or white tint.
		/// </summary>
		bool resourceAmountEnough;

        public ResourceSlot(Action<ResourceSlot> onTapAction) : base(0.0118f.hp())
        {
            Atlas atlas = MenuTuningTree.textureAtlas;

            routine = Routine.idle;

            SetSprite(atlas["resource.back"], 9f.p()).Style("width:0.1118sh;height:0.1118sh;color:#fff0;");

            iconRect = new TexturedRect().Style("center:0px;middle:0px;width:0.1052sh;height:0.1052sh;").AppendTo(this) as TexturedRect;

			countLabel = new Label(0.04f.hp(), TextAlign.right, TextVAlign.top).SDF_SetThreshold(0.1f, 0.5f).SDF_Effect_Stroke(Color.black, 0.5f, 0.2f).Style("bottom:0px;right:0.01sh;height:0.052sh;width:100%;z-index:5;").AppendTo(this) as Label;

            border = new Border(0.0171f.hp());
            borderCraft = new Border(0.0171f.hp());

            border.SetSprite(atlas["borderGlow"], 13f.p()).Style("width:100%;height:100%;pixel-correction:-0.0122,-0.0122,-0.0122,-0.0122#sh").DesableCroping(true).AppendTo(this).Hide();
            borderCraft.SetSprite(atlas["borderGlow.Craft"], 13f.p()).Style("width:100%;height:100%;pixel-correction:-0.0122,-0.0122,-0.0122,-0.0122#sh").DesableCroping(true).AppendTo(this).Hide();

            Hide();

            PrepareToPerspective();

            onTap += TapAction;
    
			this.onTapAction = onTapAction;

			DB.Events.Manager.onResource_CountChanged += ResourceCountChanged;
        }

		void ResourceCountChanged(DB.Events.Resource_CountChanging evnt)
		{
			if (evnt.resource == _resource.resource)
				UpdateResourceCounts();
		}

        private void TapAction(Element pSender, LanteTra.UI.Event pEvent)
		{
			Helpers.PlayClickSound(SoundActionID.tap_common);
            onTapAction(this);
        }

        ResourceNeed _resource;
		public ResourceNeed resource {get{return _resource;}}


        /// <summary>
        /// Target visibility, flipped as soon as Appear or Desappear is called rather than when the
        /// fade ends; BottomMenu reads it to decide what to queue.
        /// </summary>
        public bool slotVisible;

        public ResourceSlot SetResource(ResourceNeed resource)
        {
			// An identical id and count return early, so the icon is not fetched from the bundle
			// again.
			if (resource.resource == _resource.resource && resource.count == _resource.count)
				return this;

			_resource = resource;
            // With an undefined id, the label and icon keep whatever the previous resource set.
            if (resource.resource != ResourceID.undefined)
            {
                UpdateResourceCounts();
                BundleManager.GetBundle("icon_small", (bundle) => {

                    iconRect.SetTexture(bundle.GetObject<Texture>("res_" + (int)resource.resource));
                });
            }
            return this;
        }
		
		void UpdateResourceCounts()
		{
			Resource r = Resource.GetResource(resource.resource);
			int count = r.count;
			countLabel.SetText(string.Format("{0}/{1}", count, resource.count), false);
			// Example with a need of 3: owning 5 shows a green "5/3" with the glow border. Owning
			// 1 with a craft count of 4 shows yellow with the craft border. Owning 1 with a craft
			// count of 2 shows a pink label on a white panel with no border and marks the slot not
			// enough.
			if (count >= resource.count)
			{
				countLabel.color = new Color(0.5f, 1, 0.5f);
				color = new Color(0.5f, 1, 0.5f);

				border.Show();
				borderCraft.Hide();
				resourceAmountEnough = true;
			}
			else
			{
				int craftCount = r.craftCount;
				if (craftCount >= resource.count)
				{
					countLabel.color = new Color(1f, 1, 0.5f);
					color = new Color(1f, 1, 0.5f);
					
					border.Hide();
					borderCraft.Show();
					
					resourceAmountEnough = true;
				}
				else
				{
					countLabel.color = new Color(1, 0.7f, 0.7f);
					color = Color.white;

					border.Hide();
					borderCraft.Hide();
					
					resourceAmountEnough = false;
				} 
			}
		}

        public ResourceSlot Appear()
        {
            // Repeat calls are no-ops, so a fade already running is not restarted.
            if (slotVisible) return this;
            slotVisible = true;
            Show();
            routineProgress = 0f;
            routine = Routine.fadeIn;
            return this;
        }

        public ResourceSlot Desappear()
        {
            if (!slotVisible) return this;
            slotVisible = false;
            routineProgress = 1f;
            routine = Routine.fadeOut;
            return this;
        }

        public override void Update()
        {
            base.Update();
            
            switch (routine)
            {
				case Routine.fadeIn:
					// At 7 units per second, a full fade takes about 0.14 s.
					routineProgress += Time.deltaTime * 7;
					Element p = this.parentNode;
					Vector2 pos = p.v2Position;
					// The tilt pivot is the parent's position, shifted by half the parent's width
					// and one and a half times its height.
					pos.x += p.v2Size.x / 2;
					pos.y += p.v2Size.y * 1.5f;
					if (routineProgress < 1F)
					{
						if (resourceAmountEnough)
							color = new Color(0.7f, 1, 0.7f, routineProgress);
						else
							color = new Color(1, 1, 1, routineProgress);
						// The tilt amount, 1 - progress, falls from 1 to 0 as the slot fades in,
						// and ends at exactly 0 below.
						SetPerspectiveRotation(new PerspectiveParams(pos, new Vector2(1f - routineProgress, 0), 1f, 1f));
					}
					else
					{
						if (resourceAmountEnough)
							color = new Color(0.7f, 1, 0.7f);
						else
							color = new Color(1, 1, 1);
						routine = Routine.idle;
						SetPerspectiveRotation(new PerspectiveParams(pos, new Vector2(0,0), 1f, 1f));
					}
				break;
				case Routine.fadeOut:
					routineProgress -= Time.deltaTime * 7;
					Element p1 = this.parentNode;
					Vector2 pos1 = p1.v2Position;
					pos1.x += p1.v2Size.x / 2;
					pos1.y += p1.v2Size.y * 1.5f;
					if (routineProgress > 0F)
					{
						// Fade-out is always white, whatever resourceAmountEnough holds.
						color = new Color(1, 1, 1, routineProgress);
						SetPerspectiveRotation(new PerspectiveParams(pos1, new Vector2(1f - routineProgress,0), 1f, 1f));
					}
					else
					{
						routine = Routine.idle;
						// The slot is hidden only once progress drops to 0, after the fade has
						// played.
						Hide();
					}
				break;
            }
        }

		public override void Remove ()
		{
			base.Remove ();
			DB.Events.Manager.onResource_CountChanged -= ResourceCountChanged;
		}
    }
}
