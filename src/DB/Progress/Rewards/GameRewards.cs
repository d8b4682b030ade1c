/*
 * Reward types granted by progress items. Each stores what to give, applies it in ApplayReward by
 * calling the matching player store, and builds its UI icon in CreateIcon from the base icon, a
 * sprite and an "xN" count label. Resources and Boosters pick their sprite by appending the
 * numeric id to a name prefix. Money, Gold and Fuel take a sprite from the shared atlas and
 * enlarge it by 15 percent. SkillPoints sends common points and other sources to different Perk
 * calls.
 */
using LanteTra;
using LanteTra.UI;
using System;

namespace DB.Progress.Rewards
{
    public class Resources : ProgressReward
    {
        public readonly int count;
        public readonly ResourceID resource;

        /// <summary>
        /// count defaults to 1, so a reward built with only a resource grants a single unit.
        /// </summary>
        public Resources(ResourceID resource, int count = 1)
        {
            this.resource = resource;
            this.count = count;
        }

        public override void ApplayReward()
        {
            Resource.GetResource(resource).AddCount(count, ResourceSource.quest);
        }

        public override LanteTra.UI.Element CreateIcon()
        {
            var icon = base.CreateIcon();
            // The sprite name is built from the numeric enum value, so resource id 3 gives res_3
            // under icon_small.
            SetIcon(icon, "icon_small", "res_" + (int)resource);
            SetText(icon, "x" + count);
            return icon;
        }
    }

    public class Boosters : ProgressReward
    {
        public readonly int count;
        public readonly DB.Boosters.BoosterId boosterID;

        public Boosters(DB.Boosters.BoosterId boosterID, int count)
        {
            this.boosterID = boosterID;
            this.count = count;
        }

        public override void ApplayReward()
        {
            DB.Boosters.Booster.AddBooster(boosterID, count);
        }

        public override LanteTra.UI.Element CreateIcon()
        {
            var icon = base.CreateIcon();
            // Uses the same naming scheme as resources with the booster_ prefix, and the label
            // shows the granted count, such as x2.
            SetIcon(icon, "icon_small", "booster_" + (int)boosterID);
            SetText(icon, "x" + count);
            return icon;
        }
    }

    public class Money : ProgressReward
    {
        public readonly int count;

        public Money(int count)
        {
            this.count = count;
        }

        public override void ApplayReward()
        {
            PlayerState.AddSilver(count, CurrencyStream.in_quest);
        }

        public override LanteTra.UI.Element CreateIcon()
        {
            var icon = base.CreateIcon();
            var atlas = Atlas.Get("shared");
            var sprite = atlas["icon.silver.70"];
            // Width and height are both multiplied by 1.15, so a width of 100 becomes 115 before
            // SetIcon applies texture and size.
            sprite.width *= 1.15f;
            sprite.height *= 1.15f;
            SetIcon(icon, sprite, SpriteSetMode.textureAndSize);
            SetText(icon, "x" + count);
            return icon;
        }
    }

    public class Gold : ProgressReward
    {
        public readonly int count;

        public Gold(int count)
        {
            this.count = count;
        }

        public override void ApplayReward()
        {
            PlayerState.AddGold(count);
        }

        public override LanteTra.UI.Element CreateIcon()
        {
            var icon = base.CreateIcon();
            var atlas = Atlas.Get("shared");
            var sprite = atlas["icon.gold.70"];
            sprite.width *= 1.15f;
            sprite.height *= 1.15f;
            SetIcon(icon, sprite, SpriteSetMode.textureAndSize);
            SetText(icon, "x" + count);
            return icon;
        }
    }

    public class Fuel : ProgressReward
    {
        public readonly int count;

        public Fuel(int count)
        {
            this.count = count;
        }

        public override void ApplayReward()
        {
            PlayerState.AddFuel(count);
        }

        public override LanteTra.UI.Element CreateIcon()
        {
            var icon = base.CreateIcon();
            var atlas = Atlas.Get("shared");
            // Fuel uses the large fuel sprite but gets the same 1.15 enlargement as silver and
            // gold.
            var sprite = atlas["icon.fuel.large"];
            sprite.width *= 1.15f;
            sprite.height *= 1.15f;
            SetIcon(icon, sprite, SpriteSetMode.textureAndSize);
            SetText(icon, "x" + count);
            return icon;
        }
    }

    public class SkillPoints : ProgressReward
    {
        public readonly int count;
        public readonly AdditionSkillpointsSource source;

        public SkillPoints(AdditionSkillpointsSource source, int count)
        {
            this.source = source;
            this.count = count;
        }

        public override void ApplayReward()
        {
            // Common points go to the general pool; every other source is passed to the
            // additional-points call together with that source.
            if (source == AdditionSkillpointsSource.common)
            {
                Perk.AddSkillPoint(count);
            }
            else
            {
                Perk.AddAdditionSkillPoint(count, source);
            }
        }

        public override LanteTra.UI.Element CreateIcon()
        {
            var icon = base.CreateIcon();
            SetIcon(icon, "icon_small", "skill_point");
            SetText(icon, "x" + count);
            return icon;
        }
    }
}
