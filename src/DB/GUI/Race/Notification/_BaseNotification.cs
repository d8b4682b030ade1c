/*
 * Base class for the race pop-ups. Subclasses give only a type, a title and a bonus text; this
 * class builds and animates the title label, bonus label, glows and particles. The constructor
 * adds itself to the root, hidden. If another notification is current, it slides that one down and
 * waits 0.15 s before appearing. The static Prepare must run first, because it loads the atlas and
 * particle data the elements use; Release frees them.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;

using System.Collections.Generic;

using UnityEngine;
using Animations = LanteTra.UI.Animations;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Race.Notification
{
    public abstract class _BaseNotification : Rect
    {
        /// <summary>
        /// The newest notification. A new one pushes it down, and Remove clears it only if no newer
        /// one has taken its place.
        /// </summary>
        static _BaseNotification current;

        protected ActionSequence actionSec;
        float lifeTime;
        /// <summary>
        /// Set once by Disappear, either after 0.8 s or when a newer notification slides this one
        /// down.
        /// </summary>
        protected bool disapeared;

        Element titleHolder;
        Label titleLabel;
        Glow titleGlow;
        Element bonusHolder;
        Label bonusLabel;
        Glow bonusGlow;
        TexturedRect bonusIcon;
        Particles particles;

        public static Atlas notificationAtlas { get; private set; }

        public const float animationDelay = 1f;

        protected static Texture animTexture;

        protected static SpriteClip greenClip;
        protected static SpriteClip blueClip;
        protected static SpriteClip redClip;

        protected abstract NotificationType notificationType { get; }
        protected abstract string title { get; }
        protected abstract string bonus { get; }

        /// <summary>
        /// Shadow colours and offsets. The appear animations fade these from alpha 0 to full.
        /// </summary>
        private Color titleShadow = new Color(6 / 255f, 30 / 255f, 59 / 255f);
        private Vector2 titleShadowOffset = new Vector2(-2, 2);
        private Color bonusShadow = new Color(12 / 255f, 25 / 255f, 41 / 255f);
        private Vector2 bonusShadowOffset = new Vector2(-4, 4);

        public _BaseNotification()
        {
            Style("width:1.2sh;height:0.22sh;center:0px;top:0.11sh;")
                .AppendToRoot();

            Hide();

            // Appear is deferred rather than called here. Derived constructor bodies run after
            // this one, so title and bonus would not yet see the subclass fields.
            if (current != null)
            {
                current.SlideDown();
                new Timer(0.15f, Appear, "_BaseNotification.Constructor");
            }
            else
                LanteTra.Application.ExecuteAfterUpdate(Appear);

            current = this;
        }

        void CreateTitle()
        {
            titleHolder = new Rect()
                .Style("width:0px;height:0px;center:0px;top:0.0789sh;z-index:20;")
            .AppendTo(this);

            // The title starts hidden and transparent. The morph matrix skews its vertices by the
            // -0.16 term.
            titleLabel = new Label(
                LanteTra.UI.Font.Get("ARubica"),
                                new LanteTra.UI.ScreenHeight(0.072f), LanteTra.UI.TextAlign.center, LanteTra.UI.TextVAlign.top, null)
                .SetText(title)
                .SetColorFilling(
                    Color.white,
                    new Color(140 / 255f, 191 / 255f, 250 / 255f),
                    FontColorFilling.verticalGradient
                    )
                .SDF_Effect_DropShadow(titleShadow, .2f, .1f, titleShadowOffset)
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0f, 0f, -0.16f, 0f))
                .Style("width:1.20sh;height:0.0658sh;center:0px;middle:0px;color:#fff0;")
            .AppendTo(titleHolder)
            .SetOuter(root)
            .Hide() as Label;

            var glowSpriteType = Glow.SptiteType.positive;

            // Negative notifications get a red title glow; all others get green.
            if (notificationType == NotificationType.negative)
                glowSpriteType = Glow.SptiteType.negative;

            titleGlow = new Glow(this, glowSpriteType) { }
                .Style("top:-0.007sh;") as Glow;

        }

        void ApearTitle()
        {
            var shadow = titleShadow;
            shadow.a = 0;

            // Over 0.3 s the shadow fades in, the text turns white and the holder shrinks from
            // 1.25 to 1.
            titleLabel.Show().Animate(.3f,
                                      new LanteTra.UI.Animations.Label.Shadow(shadow, .2f, .1f, titleShadowOffset, titleShadow, .2f, .1f, titleShadowOffset),
                                      new Animations.Color(Color.white)
            );
            titleHolder.Animate(.3f, new Animations.Scale(new Vector2(1.25f, 1.25f), Vector2.one));
            titleGlow.Appear();

        }

        void CreateBonus()
        {
            bonusHolder = new Rect()
                .Style("width:0px;height:0px;center:0px;top:0.172sh;z-index:20;")
                .AppendTo(this);

            // Embeds in the bonus text are resolved by BonusIconEmbed while the label builds.
            bonusLabel = new Label(new LanteTra.UI.ScreenHeight(0.06f), TextAlign.center, TextVAlign.top, null)
                .SetText(bonus)
                .SDF_SetThreshold(.1f, .4f)
                .SetEmbedProcess(BonusIconEmbed)
                .SetColorFilling(
                    new Color(1f, 238f / 255f, 97f / 255f),
                    new Color(1f, 244f / 255f, 231f / 255f),
                    FontColorFilling.verticalGradient
                    )
                .SDF_Effect_DropShadow(bonusShadow, .4f, .1f, bonusShadowOffset)
                .Style("width:0.90sh;height:0.0658sh;center:0px;middle:0px;color:#fff0;")
                .AppendTo(bonusHolder)
                .SetOuter(root)
                .Hide() as Label;

            bonusGlow = new Glow(this, Glow.SptiteType.bonus, 0.85f)
                .Style("top:0.093sh;") as Glow;

            bonusIcon = new TexturedRect()
                .AppendTo(bonusLabel)
                .Style("color:#fff0;")
                .SetOuter(root) as TexturedRect;
        }

        /// <summary>
        /// Each embed takes the sprite "icon." plus its name from the notification atlas and
        /// reserves that sprite's width in the text line. After layout it moves the single
        /// bonusIcon element to the embed's position, raised by 0.008 screen heights.
        /// </summary>
        void BonusIconEmbed(TextEmbed embed)
        {
            var embedOwner = Label.currentRebuilding;
            var iconSprite = notificationAtlas["icon." + embed.name];

            bonusIcon.SetSprite(iconSprite, SpriteSetMode.textureAndSize);
            embed.finalProcessing = (e) =>
                {
                    bonusIcon.top = new Unit(e.position.y - 0.008f * LanteTra.UI.GUI.active.screenHeight, SUnit.pixel);
                    bonusIcon.left = new Unit(e.position.x, SUnit.pixel);
                };

            embed.width = iconSprite.width;

        }

        void ApearBonus()
        {
            // The bonus starts 0.1 s after the title. Its holder scales from (1.4, 1.2) to 1 over
            // 0.3 s while the label and icon fade to white.
            new Timer(.1f, () =>
                {
                    bonusGlow.Appear();
                    var shadow = bonusShadow;
                    shadow.a = 0;
                    bonusLabel.Show().Animate(.3f,
                                              new Animations.Label.Shadow(shadow, .4f, .1f, bonusShadowOffset, bonusShadow, .4f, .1f, bonusShadowOffset),
                                              new Animations.Color(Color.white)
                    );
                    bonusHolder.Animate(.3f, new Animations.Scale(new Vector2(1.4f, 1.2f), Vector2.one));
                    bonusIcon.Animate(.3f,
                                              new Animations.Color(Color.white)
                    );

                }, "Race.Notification.ApearBonus"
            );
        }

        void CreateParticles()
        {
            particles = new Particles(this, notificationType);
        }

        public void ApearParticles()
        {

        }

        /// <summary>
        /// The elements are built here, after the subclass fields are set, then shown and animated.
        /// </summary>
        protected virtual void Appear()
        {
            CreateTitle();
            CreateBonus();
            CreateParticles();

            Show();

            ApearTitle();
            ApearBonus();
        }

        protected virtual void Disappear()
        {
            disapeared = true;
        }

        protected virtual void SlideDown()
        {
            // Animates top to 0.46 over 0.3 s and marks this notification as disappeared.
            Animate(.3f, new Animations.Top(.46f));
            Disappear();
        }

        void ItemAdded()
        {

        }

        public override void Update()
        {
            base.Update();
            lifeTime += Time.deltaTime;

            // The lifetime runs from construction: Disappear at 0.8 s and removal at 2.1 s.
            if (lifeTime > .8f && !disapeared)
                Disappear();

            if (lifeTime > 2.1f)
                Remove();
        }

        public static void Prepare()
        {
            // Locks the notification atlas that Glow, Particles and the bonus icons all read from
            // notificationAtlas.
            notificationAtlas = Atlas.LockTemporary(
                "texture/gui/atlas/raceNotification/",
                "raceNotification"
            );

            Particles.Prepare();
        }

        public static void Release()
        {
            Atlas.UnlockTemporary("raceNotification");

            Particles.Release();
        }

        public override void Remove()
        {
            if (current == this)
                current = null;

            base.Remove();
        }
    }
}
