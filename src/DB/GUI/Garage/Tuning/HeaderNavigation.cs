/*
 * Builds a tab-like header strip that shows an upper-cased localized resource name in a
 * gradient-filled, stroked label and sizes itself to fit that text. SetResource sets the text and
 * recomputes the width, so the constructor must create the label before it calls SetResource.
 * Select and Deselect swap between the active and inactive base sprite, and between white and grey
 * text.
 */
using System;
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Color = UnityEngine.Color;
using Vector2 = UnityEngine.Vector2;

namespace DB.GUI.Garage.Tuning
{
    public class HeaderNavigation : StretchHorizontal
    {
        Label      text;
        public float buttonWidth;
        public readonly int deep;
        /// <summary>
        /// Holds the resource currently shown; each SetResource call updates it.
        /// </summary>
        public ResourceID resID;

        public HeaderNavigation(ResourceDescripter infoWindow, ResourceID resID, int deep) : base(new Unit(0.0394f, SUnit.screenHeight))
        {
            Atlas atlas = Atlas.Get("tuning");

            text = new Label(new Unit(0.046f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
                .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .SDF_Effect_Stroke(Color.black, 50 * 0.01f, 0.5f)
                .SetAutosize(false, false)
                .SetTextAreaSize(new Vector2(1000, 20))
                .Style("width:0.32sh;height:0.06sh;left:0.031sh;top:0.011sh;z-index:20;")
                .AppendTo(this) as Label;

            SetSprite(atlas["resource.header.base.active"], new Unit(0.0394f, SUnit.screenHeight));
            SetResource(resID);

            this.deep = deep;
        }

        public void Deselect()
        {
            Atlas atlas = Atlas.Get("tuning");

            text.color = new Color(0.55f, 0.55f, 0.55f);
            SetSprite(atlas["resource.header.base.inactive"], new Unit(0.0394f, SUnit.screenHeight));
        }

        public void Select()
        {
            Atlas atlas = Atlas.Get("tuning");

            text.color = Color.white;
            SetSprite(atlas["resource.header.base.active"], new Unit(0.0394f, SUnit.screenHeight));
        }

        public void SetResource(ResourceID resID)
        {
            this.resID = resID;
            text.SetText(Localization.GetString("resource.name." + (int)resID).ToUpper(), true);
            // Width is the measured text width plus 0.06 screen heights of padding, so with
            // screenHeight 1000 and text 200 wide it becomes 260.
            width      = new Unit(text.fontParams.calculatedSize.x + 0.06f * LanteTra.UI.GUI.active.screenHeight);

            // buttonWidth trims 0.022 screen heights off that width, so the example above gives
            // 238.
            buttonWidth = width.value - 0.022f * LanteTra.UI.GUI.active.screenHeight;
        }
    }
}
