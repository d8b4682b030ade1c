/*
 * Builds a horizontal strip of the player's cars at the bottom of the garage screen, which slides
 * in when the tool opens and out when it closes. CarsTool locks the "ownCars" atlas before
 * creating the CarSwitcher, whose CarSlot tiles fetch sprites from that atlas by name. Each slot
 * shows a car thumbnail, its rating and a class badge. Tapping a slot makes CarSwitcher deselect
 * the previous slot, select the tapped one and pass its car to Car.SelectCar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DB.Cars;

namespace DB.GUI.Garage.Cars
{
    using DB.Cars;
    using LanteTra.UI;
    using Animations = LanteTra.UI.Animations;

    public class CarSlot : TexturedRect
    {
        Border border;
        public readonly Car car;

        Color borderActive = new Color(0.914f, 0.932f, 0.341f);
        Color borderInactive = new Color(0.557f, 0.832f, 0.953f);

        Atlas atlas;

        bool selected = false;

        public CarSlot(Car car, Action<CarSlot> onSelected)
        {
            this.car = car;

            atlas = Atlas.Get("ownCars");

            SetSprite(atlas["slot.back.unselected"]).Style("width:0.3223sh;");

            border = new Border(new Unit(2)).Style("width:100%;height:100%;color:#8ed6f3;z-index:10;").IgnoreEvents(true).AppendTo(this) as Border;
            border.color = borderInactive;
            
            Texture2D texture = car.GetThumbTexture();

            new TexturedRect().SetTexture(texture).Style("middle:0px;center:0px;width:0.2723sh;height:0.1460sh;").AppendTo(this);

            CarScores scores = car.GetCarScores(0);
            Element markHolder = new TexturedRect().Style("right:2px;top:2px;z-index:10;").AppendTo(this);
            new Label(new Unit(0.0330f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(scores.rating.ToString()).Style("width:0.05sh;height:0.0263sh;right:0.001sh;top:-0.005sh;").AppendTo(markHolder);
            // Only classes A, B and C get a badge sprite. Any other class leaves the badge holder
            // without one.
            switch (car.prefab.carClass)
            {
                case CarClass.A:
                    (markHolder as TexturedRect).SetSprite(atlas["carType.a"]);
                    break;
                case CarClass.B:
                    (markHolder as TexturedRect).SetSprite(atlas["carType.b"]);
                    break;
                case CarClass.C:
                    (markHolder as TexturedRect).SetSprite(atlas["carType.c"]);
                    break;
            }

            // A tap reports this slot to the owner's callback. With a null callback the tap does
            // nothing.
            OnTap((Element s, Event e) =>
                {
                    if (onSelected != null)
                    {
                        onSelected(this);
                    }
                });
        }

        /// <summary>
        /// Select and Deselect return early when the slot is already in the requested state, so
        /// repeated calls do not reset the sprite or the border colour.
        /// </summary>
        public void Select()
        {
            if (selected)
            {
                return;
            }

            selected = true;
            border.color = borderActive;
            SetSprite(atlas["slot.back.selected"], SpriteSetMode.textureOnly);
        }

        public void Deselect()
        {
            if (!selected)
            {
                return;
            }

            selected = false;
            border.color = borderInactive;
            SetSprite(atlas["slot.back.unselected"], SpriteSetMode.textureOnly);
        }
    }

    public class CarSwitcher: TexturedRect
    {
        ScrollingZoneHorizontal scrollingZone;

        List<CarSlot> carSlots;

        Action<Car> onCarChanged;
        CarSlot lastSlot;

        public CarSwitcher(Action<Car> onCarChanged)
        {
            // The second bottom value places the strip its own height below the screen edge, out
            // of view until SlideIn runs.
            Style("width:100%;height:0.2092sh;color:#000e;bottom:0px;bottom:-0.2092sh;").AppendToRoot();

            scrollingZone = new ScrollingZoneHorizontal().Style("width:100%;height:100%;").AppendTo(this) as ScrollingZoneHorizontal;
            carSlots = new List<CarSlot>(35);
            this.onCarChanged = onCarChanged;


            var cars = Car.playerCars;
            float h = UnityEngine.Screen.height;
            float pixelInset = h * 0.0263f;
            // Slot spacing in pixels is the rounded slot width plus 4. At a screen height of 1080,
            // 1080 * 0.3223 = 348.08 rounds to 348, which gives 352 px per slot and a 28.4 px
            // inset at each end.
            int slotOffset = (int)(h * 0.3223f + 0.5) + 4;
            Car current = Car.selected;

            // The scroll extent is the slot count times the spacing, plus both insets, minus 1% of
            // the screen height. With 10 cars at a height of 1080 that is 3520 + 56.8 - 10.8 =
            // 3566 px.
            scrollingZone.scrollingZoneSize = cars.Count * slotOffset + pixelInset * 2 - 0.01f * h;

            for (int i = 0; i < cars.Count; i++)
            {
                Car car = cars[i];

                CarSlot slot = new CarSlot(car, CarSelected).Style("height:100%;pixel-correction:4,0,5,0;").AppendTo(scrollingZone) as CarSlot;

                slot.left = new Unit(i * slotOffset + pixelInset);

                // Only the slot of the currently selected car starts selected and becomes
                // lastSlot. If no slot matches, the first tap has nothing to deselect.
                if (current == car)
                {
                    slot.Select();
                    lastSlot = slot;
                }
            }
        }

        void CarSelected(CarSlot slot)
        {
            if (lastSlot != null)
            {
                lastSlot.Deselect();
            }

            lastSlot = slot;
            slot.Select();

            Car.SelectCar(slot.car);
        }

        public void SlideIn()
        {
            Animate(0.3f, new Animations.Bottom(0f));
        }

        public void SlideOut()
        {
            Animate(0.3f, new Animations.Bottom(-0.2105f));
        }
    }

    public class CarsTool: Toolkit
    {

        public static Atlas carsAtlas;
        public static CarsTool current;

        CarSwitcher switcher;

        public CarsTool()
        {
            // Locked before CarSwitcher is built because CarSlot reads this atlas through
            // Atlas.Get.
            carsAtlas = Atlas.LockTemporary("texture/gui/atlas/ownedCars/", "ownCars");
            
            switcher = new CarSwitcher(CarChanged);
        }

        void CarChanged(Car car)
        {
        }


        public override bool StopRendering()
        {
            return false;
        }

        /// <summary>
        /// Completion is reported right away, and the slide-in then runs on its own.
        /// </summary>
        public override void Activation(Action onComplited)
        {
            onComplited();
            base.Activation(onComplited);
            switcher.SlideIn();
        }

        public override void Deactivation(Action onComplited)
        {
            switcher.SlideOut();
            base.Deactivation(onComplited);
            // Completion is delayed by 0.3 s, the length of the SlideOut animation.
            new LanteTra.Timer(0.3f, onComplited, "CarsTool.Deactivation");
        }

        /// <summary>
        /// Removes the strip and releases the atlas key locked in the constructor.
        /// </summary>
        public override void Remove()
        {
            switcher.Remove();
            Atlas.UnlockTemporary("ownCars");
        }
    }
}
