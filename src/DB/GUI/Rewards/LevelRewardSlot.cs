/*
 * Defines the reward slots for the level-up screen: an abstract square slot holding an icon and an
 * "x<count>" caption, plus subclasses. Each subclass knows how to fill the icon and how to credit
 * its reward to the player. Both children start fully transparent, and SetFade raises them
 * together. Resource and booster slots fetch their textures asynchronously from the "icon_small"
 * bundle that LevelUp loads and unloads. Silver, gold and fuel slots take sprites from the shared
 * atlas at once.
 */
using System;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Rewards
{
    public abstract class LevelRewardSlot : LanteTra.UI.Rect
    {
        /// <summary>
        /// The amount to grant; it is shown in the caption and passed unchanged to AddReward in
        /// every subclass.
        /// </summary>
        public readonly int count;
        private Label countLabel;

        public TexturedRect icon;

        public LevelRewardSlot(int count)
        {
            this.count = count;

            // The slot is 0.1092 screen heights square, the same slot width LevelUp uses when
            // centering its reward row.
            width = new Unit(0.1092f, SUnit.screenHeight);
            height = new Unit(0.1092f, SUnit.screenHeight);

            // The caption sits just below the square (top 0.11 sh against a height of 0.1092 sh)
            // and starts transparent (#fff0).
            countLabel = new Label(new Unit(0.042f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("x" + count, false).SDF_Effect_Stroke(Color.black, 0.5f, 0.25f).Style("width:100%;top:0.11sh;color:#fff0;").SetOuter(true).AppendTo(this) as Label;

            icon = new TexturedRect().Style("center:0px;middle:0px;width:0.1052sh;height:0.1052sh;color:#fff0;").AppendTo(this) as TexturedRect;
        }

        /// <summary>
        /// Applies one alpha to the icon and the caption together, with a white tint: 0 hides both
        /// and 1 shows them fully.
        /// </summary>
        public void SetFade(float fadeProgress)
        {
            Color opcC = new Color(1, 1, 1, fadeProgress);
            icon.color = opcC;
            countLabel.color = opcC;
        }

        /// <summary>
        /// Empty here; subclasses override it to put an image into icon.
        /// </summary>
        public virtual void CreateIcon()
        {

        }

        /// <summary>
        /// Empty here; subclasses override it to grant count units of their reward.
        /// </summary>
        public virtual void AddReward()
        {

        }
    }

    public class LvlReward_Resource : LevelRewardSlot
    {

        private ResourceID resource;

        public LvlReward_Resource(ResourceID resource, int count) : base(count)
        {
            this.resource = resource;
        }

        public override void CreateIcon()
        {
            // The bundle callback may arrive after the slot has been removed, so it returns
            // without touching the icon in that case.
            LanteTra.BundleManager.GetBundle("icon_small", (bundle) =>
            {
                if (removed)
                {
                    return;
                }

                Texture res = bundle.GetObject<Texture>("res_" + (int)resource);
                icon.SetTexture(res);
                // The icon takes the texture's pixel size at 760 px per screen height; for
                // example, an 83 px wide texture becomes about 0.109 sh, roughly the slot width.
                icon.width = new Unit(res.width / 760f, SUnit.screenHeight);
                icon.height = new Unit(res.height / 760f, SUnit.screenHeight);
            });
        }

        public override void AddReward()
        {
            Resource rc = Resource.GetResource(resource);
            rc.AddCount(count, ResourceSource.levelup);
        }
    }


    public class LvlReward_Booster : LevelRewardSlot
    {
        private DB.Boosters.BoosterId booster;

        public LvlReward_Booster(DB.Boosters.BoosterId booster, int count) : base(count)
        {
            this.booster = booster;
        }

        public override void CreateIcon()
        {
            LanteTra.BundleManager.GetBundle("icon_small", (bundle) =>
            {
                if (removed)
                {
                    return;
                }

                // Same lookup and sizing as the resource slot, with the booster id as the name
                // suffix.
                Texture b = bundle.GetObject<Texture>("booster_" + (int)booster);
                icon.SetTexture(b);
                icon.width = new Unit(b.width / 760f, SUnit.screenHeight);
                icon.height = new Unit(b.height / 760f, SUnit.screenHeight);
            });
        }

        public override void AddReward()
        {
            DB.Boosters.Booster.AddBooster(booster, count);
        }
    }

    public class LvlReward_Silver : LevelRewardSlot
    {
        public LvlReward_Silver(int count) : base(count) { }

        public override void CreateIcon()
        {
            Atlas atl = LanteTra.UI.Atlas.Get("shared");
            // The atlas sprite is set synchronously, so no removal check is needed as in the
            // bundle-based slots.
            icon.SetSprite(atl["icon.silver.70"], SpriteSetMode.textureAndSize);
        }

        public override void AddReward()
        {
            DB.Progress.PlayerState.AddSilver(count, CurrencyStream.in_level_up);
        }
    }

    public class LvlReward_Gold : LevelRewardSlot
    {
        public LvlReward_Gold(int count) : base(count) { }

        public override void CreateIcon()
        {
            Atlas atl = LanteTra.UI.Atlas.Get("shared");
            icon.SetSprite(atl["icon.gold.70"], SpriteSetMode.textureAndSize);
        }

        public override void AddReward()
        {
            DB.Progress.PlayerState.AddGold(count);
        }
    }
    public class LvlReward_Fuel : LevelRewardSlot
    {
        public LvlReward_Fuel(int count) : base(count) { }

        public override void CreateIcon()
        {
            Atlas atl = LanteTra.UI.Atlas.Get("shared");
            icon.SetSprite(atl["icon.fuel.large"], SpriteSetMode.textureAndSize);
        }

        public override void AddReward()
        {
            DB.Progress.PlayerState.AddFuel(count);
        }
    }
}
