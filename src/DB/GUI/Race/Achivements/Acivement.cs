/*
 * Shows short-lived achievement popups, each replacing the one before it. The constructor styles,
 * appends and hides the rect. If a popup is already current, it calls SlideDown on that one and
 * appears itself 0.15 s later; otherwise it appears at once. Update counts lifetime, calling
 * Disappear once after 0.8 s and removing the popup after 2.1 s. The static sprite clips stay null
 * until Prepare runs, and Release unlocks the atlas that Prepare locked.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race.Achivements
{
    public abstract class Acivement : Rect
    {

        /// <summary>
        /// Newest popup. Remove clears it only when the removed popup is still the newest, so
        /// removing an older popup later leaves it alone.
        /// </summary>
        static Acivement current;
        protected ActionSequence actionSec;


        float lifeTime;
        protected bool disapeared;
        public Acivement()
        {
            Style("width:0.5526sh;height:0.17sh;center:0px;top:0.17sh;color:#fff0;").AppendToRoot().Hide();
            if (current != null)
            {
                current.SlideDown();
                new Timer(0.15f, () =>
                {
                    Appear();

                });

            }
            else
            {
                Appear();
            }

            current = this;
        }

        protected virtual void Appear()
        {
            Show();
            Animate(0.1f, new Animations.Color(1f, 1f, 1f, 0.1f));
        }

        protected virtual void Disappear()
        {
            disapeared = true;
        }

        protected virtual void SlideDown()
        {
            Animate(0.3f, new Animations.Top(0.46f));
            Disappear();

        }

        void ItemAdded()
        {
            Debug.Log("new added");
           
        }

        public override void Update()
        {
            base.Update();

            lifeTime += Time.deltaTime;

            // The disapeared flag makes this fire once, and a popup already pushed down by
            // SlideDown skips it.
            if (lifeTime > 0.8f && !disapeared)
                Disappear();

            if (lifeTime > 2.1f)
            {
                Remove();
            }
        }

        public override void Remove()
        {
            base.Remove();
            if (current == this)
                current = null;
        }


        protected static Texture animTexture;
        protected static SpriteClip greenClip;
        protected static SpriteClip blueClip;
        protected static SpriteClip redClip;

        public static void Prepare()
        {
            animTexture = Resources.Load<Texture>("texture/animated_square");
            greenClip = new SpriteClip(0,9, 0.12f, animTexture, new Vector2(24, 24));
            blueClip = new SpriteClip(10, 19, 0.12f, animTexture, new Vector2(24, 24));
            redClip = new SpriteClip(20, 29, 0.12f, animTexture, new Vector2(24, 24));
            Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/raceAchiv/", "raceAchiv");
        }

        public static void Release()
        {
            Atlas.UnlockTemporary("raceAchiv");
        }
    }
}
