/*
 * Shows the target car's speed and gear as text on a round dashboard sprite, plus a skid lamp. The
 * constructor builds the child elements, then styles itself and attaches to the parent. The skid
 * lamp is driven by the car's onSkidChanged event, while speed and gear are read from the car on
 * every Update. Remove drops the event subscription before the element goes away.
 */
using DB.Environments;
using DB.Physic.Car;
using LanteTra.UI;

namespace DB.GUI.Race.Dashboard
{   
    public class Indicator : TexturedRect
    {
        CarPhysic targetCar;
        Atlas atlas;

        Label speedLabel;
        Label gearLabel;
        TexturedRect skidLamp;

        public Indicator(CarPhysic targetCar, Element parent)
        {
            this.targetCar = targetCar;
            this.atlas = Atlas.Get("race");

            Font defaultFont = Font.Get("EuropeDemiC");
            speedLabel = new Label(defaultFont, new Unit(0.037f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                              .MakeDynamic().SetText("125").SetLineHeight(1f).SDF_SetThreshold(0.03f, 0.5f)
                              .Style("width:0.2sh;height:0.0855sh;center:0px;top:0.024sh;z-index:15;")
                              .SetName("speed_Label").AppendTo(this) as Label;            

            gearLabel = new Label(defaultFont, new Unit(0.055f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                              .MakeDynamic().SetText("").SetLineHeight(1f).SDF_SetThreshold(0.03f, 0.5f)
                              .Style("width:0.2sh;height:0.0855sh;center:0.0sh;top:0.078sh;z-index:15;")
                              .SetName("gear_Label").AppendTo(this) as Label;

            // The lamp starts hidden, so nothing shows until the first onSkidChanged(true) fades
            // it in.
            skidLamp = new TexturedRect().SetSprite(atlas["dashboard_skid"], SpriteSetMode.textureAndSize)
                                         .Style("z-index:15;bottom:0.015sh;left:0.037sh;").AppendTo(this).Hide() as TexturedRect;

            this.SetSprite(atlas["dashboard_round"], SpriteSetMode.textureAndSize)
                .Style("bottom:0.0px;center:0px;z-index:20;")
                .AppendTo(parent);
            // Unsubscribed in Remove so the car's event no longer references this element after it
            // is removed.
            targetCar.onSkidChanged += OnSkidStateChanged;
        }

        void OnSkidStateChanged(bool skidInProgress)
        {
            if (skidInProgress) skidLamp.FadeIn(0.2f);
            else skidLamp.FadeOut(0.2f);
        }

        int lasrGear = -99;

        public override void Update()
        {
            base.Update();

            // Velocity magnitude times 3.6 turns m/s into km/h; the cast truncates, e.g. 20.9 m/s
            // gives 75.24, which becomes 75.
            int speed = (int)(targetCar.velocity.magnitude * 3.6f);
            // The text comes from the Race.cash000 table indexed by integer speed instead of being
            // formatted each frame.
            speedLabel.SetText(DB.Environments.Race.cash000[speed]);

            int gear = targetCar.gearBox.gearIndex;
            if(lasrGear != gear)
            {
                // Gear index 0 shows as N and -1 as R; any other index is printed as its number.
                if (gear == 0) gearLabel.SetText("N");
                else if (gear == -1) gearLabel.SetText("R");
                else gearLabel.SetText(gear.ToString());
            }            
        }

        public override void Remove()
        {
            targetCar.onSkidChanged -= OnSkidStateChanged;
            base.Remove();
        }
    }
}
