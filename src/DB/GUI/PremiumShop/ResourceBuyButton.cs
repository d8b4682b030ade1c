/*
 * Orange round button for buying a resource, stretched across the bottom of its parent with a
 * label sized by screen height; when disabled, it also turns the label text dark grey.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.PremiumShop
{
    public class ResourceBuyButton : ButtonShared
    {
        public ResourceBuyButton(string title, Action tapAction) : base(title, tapAction, TextureSprite.roundBig_Orange)
        {
            label.SetFontSize(new Unit(0.06f, SUnit.screenHeight)).Style("top:0.01sh;");
            SetLabelText(String.Format(Helpers.numberFormat, title));
            this.Style("bottom:0px;width:100%;pixel-correction:0,-0.007,-0.007,-0.007#sh;z-index:20;");
        }

        public override ButtonShared Disable(bool desabled)
        {
            base.Disable(desabled);

            if (desabled)
            {
                label.color = new Color(0.2f, 0.2f, 0.2f);
            }

            return this;
        }
    }
}
