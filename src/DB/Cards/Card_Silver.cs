/*
 * Card that grants silver. The amount is both the base count and amount, and the face shows the
 * shared silver icon with an "x" label. Opening it adds silver after the card-opened event.
 */
using System;
using LanteTra.Tools;
using LanteTra.Common;
using LanteTra.UI;
using UnityEngine;

namespace DB.Cards
{
    public class SilverCard : BonusCard
    {
        public readonly int amount;
        public SilverCard(int amount) : base(CardType.silver, amount)
        {
            this.amount = amount;
        }

        public override Element CreateSmallGUI()
        {
            var root = base.CreateSmallGUI();
            var icon = new TexturedRect().SetSprite(Atlas.Get("shared")[
                "icon.silver.70"], SpriteSetMode.textureAndSize).AppendTo(root).Style("center:0px;middle:-0.015sh;").Hide() as TexturedRect;
            var text = new Label(new Unit(0.035f, SUnit.screenHeight))
                .SetText("x" + amount, false)
                .SDF_Effect_Stroke(new Color(64 / 255f, 81 / 255f, 96 / 255f),0.5f, 0.25f)
                .Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;")
                .AppendTo(root);
            
            return root;
        }

		public override void GetBonus(CardSource source)
        {
            base.GetBonus(source);
            // Every card source is booked under the unknown incoming stream, whatever source is
            // passed in.
            DB.Progress.PlayerState.AddSilver(amount, CurrencyStream.unknown_In);
        }
    }
}
