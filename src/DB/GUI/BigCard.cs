/*
 * Builds and animates one large bonus card for a BonusCard: a face with tier art, count, title,
 * type line and icon, plus a back (shirt) element that starts hidden. The constructor builds both
 * sides from cardInfo. For collection and random-chest cards it also stores an openingHandle,
 * which OpenCard runs after granting the bonus. Update drives a small state machine: FadeCardIn
 * starts a fade and zoom-in, OpenCard starts a flip from back to face, and both end in idle.
 * SetCardRotation is where sides are swapped by angle, and moving the card re-applies rotation so
 * the perspective pivot follows its centre.
 */
using DB.Cars;
using DB.Cards;
using DB.Progress.Collections;
using LanteTra;
using LanteTra.Math;
using LanteTra.Tools;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI
{

    public class BigCard : Rect
    {
        /// <summary>
        /// Categories shown on the type line. Several card kinds share one category: silver and
        /// gold both map to currency, and expa, fuel and skill point all map to other.
        /// </summary>
        private enum CardType { currency, resource, other, collection, booster, chest }
        /// <summary>
        /// Update animates only fadeIn and openningProcess, and both end in idle. The default value
        /// is notInited, and nothing but a finished routine sets idle, so UpdateIdlePerspective
        /// does nothing until a routine has completed.
        /// </summary>
        private enum Routine { notInited, idle, turningToShort, fadeIn, openningProcess }

        private Atlas               cardsAtlas;
        private Element             cardShirt;
        private Element             cardFace;
        private Element             typeHolder;
        private Label               titleLabel;
        private Label               typeLabel;
        private Element             progressHolder;
        private TexturedRect        progressFull;
        private Range               progressRange;
        /// <summary>
        /// Extra work to run when the card is opened; it stays null for card kinds with no reveal
        /// step, so OpenCard checks it before calling.
        /// </summary>
        private System.Action       openingHandle;
        /// <summary>
        /// Side currently shown; SetCardRotation compares it with the side the angle calls for, so
        /// sides are swapped only when that changes.
        /// </summary>
        private bool                turnedToShirt;
        /// <summary>
        /// Scale multiplier passed into the perspective updates; set to 1 after construction and
        /// changed by SetCardZoom, including during the opening routine.
        /// </summary>
        private float               cardZoom;
        /// <summary>
        /// Y rotation in radians, wrapped into [0, 2π) by SetCardRotation; values strictly between
        /// π/2 and 3π/2 show the back.
        /// </summary>
        private float               currentAngle;
        /// <summary>
        /// Set by SetPosition so the next Update re-applies the rotation around the new centre.
        /// </summary>
        private bool                needUpdateAngle;
        private Routine             currentRoutine;
        /// <summary>
        /// Progress of the current routine from 0 to 1; it is clamped to 1 on the frame the routine
        /// ends.
        /// </summary>
        private float               routineProgress;

        /// <summary>
        /// cardInfo must be assigned first because CreateCardFace reads its count, tier and type.
        /// The back is built hidden, so a new card shows its face until TurnToShirt or a rotation
        /// past π/2.
        /// </summary>
        public BigCard(BonusCard card)
        {
            cardInfo = card;
            cardsAtlas = Atlas.Get("cards");
            Style("width:0.2473sh;height:0.3302sh;");
            CreateCardShort();
            CreateCardFace();
            PrepareToPerspective();
            SetPerspectiveMatrix(Vector3.zero, new Vector4(1, 1, 1, 1));
            cardZoom = 1;
        }

        public BonusCard cardInfo{ get; private set; }
        public bool cardOpend { get; private set; }

        /// <summary>
        /// Creates the back-side sprite filling the whole card; it starts hidden, and TurnToShirt
        /// and TurtToFace toggle it against cardFace.
        /// </summary>
        private void CreateCardShort()
        {
            cardShirt = new TexturedRect().SetSprite(cardsAtlas["cards.shirt"], SpriteSetMode.textureOnly).Style("width:100%;height:100%;")
                .AppendTo(this).Hide();
        }


        /// <summary>
        /// Builds the face layers under cardFace, stacked by z-index (background 1, type holder and
        /// bolt 2, border and labels 5). It then sets the art by tier, and the text, icon and
        /// opening behaviour by card type.
        /// </summary>
        private void CreateCardFace()
        {
            cardFace = new Rect().Style("width:100%;height:100%;").AppendTo(this);

            Border cardBorder = (new Border(new ScreenHeight(0.0263f)).SetSprite(cardsAtlas["card.face.border"], new Unit(20f)))
                .Style("width:100%;height:100%;z-index:5;").AppendTo(cardFace) as Border;

            TexturedRect background = new TexturedRect()
                .Style("width:100%;height:100%;z-index:1;pixel-correction:0.0026,0.0026,0.048,0.0026#sh;")
                .AppendTo(cardFace) as TexturedRect;

            typeHolder = new TexturedRect().SetSprite(cardsAtlas["card.face.typeholder"], SpriteSetMode.textureAndSize)
                .Style("center:0px;bottom:0.0026sh;z-index:2;")
                .AppendTo(cardFace);

            Label cardCount = (new Label(new Unit(0.044f, SUnit.screenHeight), TextAlign.right, TextVAlign.top, null))
                .SetText(string.Format(Helpers.numberFormat, "x{0:N}", cardInfo.count), false)
                .SDF_Effect_DropShadow(new Color(0, 0, 0, 0.75f), 0.13f, 0.65f, Vector2.zero)
                .Style("width:95%;height:0.045sh;top:0.001sh;z-index:5;").AppendTo(cardFace) as Label;

            TexturedRect bolt = new TexturedRect().SetSprite(cardsAtlas["card.face.blot"], SpriteSetMode.textureAndSize).
               Style("center:0px;top:0.037sh;z-index:2;").AppendTo(cardFace) as TexturedRect;

            // The icon sits inside the bolt and stays hidden until one of the bundle callbacks
            // below sets its texture and shows it.
            TexturedRect icon = new TexturedRect().Style("width:0.1684sh;height:0.1684sh;")
                .AppendTo(bolt).Hide() as TexturedRect;

            titleLabel = (new Label(new Unit(0.048f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null))
                .SetLineHeight(0.7f)
                .SDF_Effect_DropShadow(new Color(0, 0, 0, 0.75f), 0.13f, 0.65f, Vector2.zero)
                .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .Style("width:100%;height:0.045sh;top:0.2105sh;z-index:5;").AppendTo(cardFace) as Label;

            // TypeEmbedProcess is hooked here so the embed tag written by SetCardType becomes a
            // sprite beside the type text.
            typeLabel = (new Label(new Unit(0.032f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null))
                .SDF_SetThreshold(0.05f, 0.4f)
                .SetEmbedProcess(TypeEmbedProcess)
                .Style("width:100%;height:100%;color:#37536a;top:0.005sh;left:-0.002sh;").AppendTo(typeHolder) as Label;


            // Tier picks the background sprite and the matching bolt and border colours from
            // BonusCard's constants.
            switch (cardInfo.tier)
            {
                case CardsTier.normal:
                    background.SetSprite(cardsAtlas["card.face.back.normal"], SpriteSetMode.textureOnly);
                    bolt.VertexPaint(BonusCard.blotColor_normal);
                    cardBorder.color = BonusCard.borderColor_normal;
                    break;
                case CardsTier.special:
                    background.SetSprite(cardsAtlas["card.face.back.special"], SpriteSetMode.textureOnly);
                    bolt.VertexPaint(BonusCard.blotColor_special);
                    cardBorder.color = BonusCard.borderColor_special;
                    break;
                case CardsTier.legendary:
                    background.SetSprite(cardsAtlas["card.face.back.legend"], SpriteSetMode.textureOnly);
                    bolt.VertexPaint(BonusCard.blotColor_legendary);
                    cardBorder.color = BonusCard.borderColor_legendary;
                    break;
                case CardsTier.collection:
                    background.SetSprite(cardsAtlas["card.face.back.collection"], SpriteSetMode.textureOnly);
                    bolt.VertexPaint(BonusCard.blotColor_collection);
                    cardBorder.color = BonusCard.borderColor_collection;
                    break;
            }

            // Card type decides the title, the type category and which texture is taken from the
            // icon_big bundle. Resource, collection and booster cards build both keys from their
            // numeric id: a resource id of 3 looks up resource.name.3 and texture res_3.
            switch (cardInfo.cardType)
            {
                case Cards.CardType.resource:
                    ResourceCard resCard = cardInfo as ResourceCard;
                    SetTitleText(Localization.GetString("resource.name." + (int)resCard.resourceId));
                    SetCardType(CardType.resource);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("res_" + (int)resCard.resourceId);
                        icon.SetTexture(icon_tex).Show();
                    });
                    break;
                case Cards.CardType.silver:
                    SilverCard silCard = cardInfo as SilverCard;
                    SetTitleText(Localization.GetString("card.type.silver"));
                    SetCardType(CardType.currency);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("silver_" + 1);
                        icon.SetTexture(icon_tex).Show();
                    });
                    break;
                case Cards.CardType.gold:
                    GoldCard goldCard = cardInfo as GoldCard;
                    SetTitleText(Localization.GetString("card.type.gold"));
                    SetCardType(CardType.currency);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("gold_" + 1);
                        icon.SetTexture(icon_tex).Show();
                    });
                    break;
                case Cards.CardType.expa:
                    ExpaCard expaCard = cardInfo as ExpaCard;
                    SetTitleText(Localization.GetString("card.type.exp"));
                    SetCardType(CardType.other);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("expa_" + 1);
                        icon.SetTexture(icon_tex).Show();
                    });
                    break;
                case Cards.CardType.fuel:
                    FuelCard fuelCard = cardInfo as FuelCard;
                    SetTitleText(Localization.GetString("card.type.fuel"));
                    SetCardType(CardType.other);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("fuel");
                        icon.SetTexture(icon_tex).Show();
                    });
                    break;
                case Cards.CardType.collection:
                    CollectionItemCard itemCard = cardInfo as CollectionItemCard;
                    SetTitleText(Localization.GetString("collection.name." + (int)itemCard.item));
                    SetCardType(CardType.collection);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("collection_" + (int)itemCard.item);
                        icon.SetTexture(icon_tex).Show();
                    });
                    // Only collection cards get a progress bar, and opening them plays
                    // AnimateProgress.
                    CreateProgressBar(itemCard);
                    openingHandle = AnimateProgress;
                    break;
                case Cards.CardType.booster:
                    BoosterCard boosterCard = cardInfo as BoosterCard;
                    SetTitleText(Localization.GetString("booster.name." + (int)boosterCard.boosterID));
                    SetCardType(CardType.booster);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("booster_" + (int)boosterCard.boosterID);
                        icon.SetTexture(icon_tex).Show();
                    });
                    break;
                case Cards.CardType.skillPoint:
                    SkillPoint skillCard = cardInfo as SkillPoint;
                    SetTitleText(Localization.GetString("card.skillpoint"));
                    SetCardType(CardType.other);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("skill_point");
                        icon.SetTexture(icon_tex).Show();
                    });
                    break;
                case Cards.CardType.randomChest:
                    ChestRandomCard chestCard = cardInfo as ChestRandomCard;
                    // A random chest hides its contents behind a ??? title and a generic chest
                    // icon until it is opened.
                    SetTitleText("???");
                    SetCardType(CardType.chest);
                    BundleManager.GetBundle("icon_big", (bundle) =>
                    {
                        Texture icon_tex = bundle.GetObject<Texture>("chest_random");
                        icon.SetTexture(icon_tex).Show();
                    });
                    // Runs when the card is opened and swaps in the real chest type's icon and
                    // localized name, replacing the generic ones set above.
                    openingHandle = delegate()
                    {
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture icon_tex = null;
                            switch (chestCard.bonusChest.type)
                            {
                                case Chest.ChestType.small:
                                    icon_tex = bundle.GetObject<Texture>("chest_small");
                                    titleLabel.SetText(Localization.GetString("storage.chests.name.1"), false);
                                    break;
                                case Chest.ChestType.medium:
                                    icon_tex = bundle.GetObject<Texture>("chest_medium");
                                    titleLabel.SetText(Localization.GetString("storage.chests.name.2"), false);
                                    break;
                                case Chest.ChestType.huge:
                                    icon_tex = bundle.GetObject<Texture>("chest_big");
                                    titleLabel.SetText(Localization.GetString("storage.chests.name.3"), false);
                                    break;
                            }
                            icon.SetTexture(icon_tex);
                        });
                    };
                    break;
            }
        }

        /// <summary>
        /// Sets the title at its styled size and measures it. If it overflows a box 0.229 by 0.079
        /// screen heights, the font shrinks to 0.038; a too-tall title is also moved up to 0.195
        /// and middle-aligned. For a screen height of 1000 the limits are 229 by 79 pixels, so a
        /// 300 by 60 title only shrinks, while a 200 by 90 title shrinks and moves.
        /// </summary>
        private void SetTitleText(string text)
        {
            titleLabel.SetText(text, true);
            Vector2 size = titleLabel.fontParams.calculatedSize;
            float hUnit = LanteTra.UI.GUI.active.screenHeight;
            float maxWidth = 0.229f * hUnit;
            float maxHeight = 0.079f * hUnit;
            if (size.x > maxWidth || size.y > maxHeight)
            {
                titleLabel.SetFontSize(new ScreenHeight(0.038f));
                if (size.y > maxHeight)
                {
                    titleLabel.top = new ScreenHeight(0.195f);
                    titleLabel.SetVAlign(TextVAlign.middle);
                }
            }
        }

        /// <summary>
        /// Writes an embed tag before the localized category name. The tag names (curr, res, other,
        /// collect, booster, chest) are exactly what TypeEmbedProcess switches on to pick the icon.
        /// </summary>
        private void SetCardType(CardType type)
        {
            switch (type)
            {
                case CardType.currency:
                    typeLabel.SetText("<* e:curr;></> " + Localization.GetString("card.type.currency"), true);
                    break;
                case CardType.resource:
                    typeLabel.SetText("<* e:res;></> " + Localization.GetString("card.type.resource"), true);
                    break;
                case CardType.other:
                    typeLabel.SetText("<* e:other;></> " + Localization.GetString("card.type.other"), true);
                    break;
                case CardType.collection:
                    typeLabel.SetText("<* e:collect;></> " + Localization.GetString("card.type.collection"), true);
                    break;
                case CardType.booster:
                    typeLabel.SetText("<* e:booster;></> " + Localization.GetString("card.type.booster"), true);
                    break;
                case CardType.chest:
                    typeLabel.SetText("<* e:chest;></> " + Localization.GetString("card.type.chest"), true);
                    break;
            }
        }

        /// <summary>
        /// Called for each embed while the type label rebuilds. It turns the embed into a sprite
        /// child of that label and reserves the sprite's width in the text.
        /// </summary>
        private void TypeEmbedProcess(TextEmbed embed)
        {
            // Reuses a child already named after the embed, so rebuilding the label does not add a
            // second icon.
            Label label = Label.currentRebuilding;
            TexturedRect textIcon = label[embed.name] as TexturedRect ??
                new TexturedRect().AppendTo(label).SetName(embed.name) as TexturedRect;

            // An unmatched embed name keeps this empty sprite.
            AtlasSprite sprite = new AtlasSprite();
            float offset = 1.14f;
            switch (embed.name)
            {
                case "curr":
                    sprite = cardsAtlas["card.type.icon.currency"];
                    break;
                case "res":
                    sprite = cardsAtlas["card.type.icon.resource"];
                    break;
                case "other":
                    sprite = cardsAtlas["card.type.icon.other"];
                    break;
                case "collect":
                    sprite = cardsAtlas["card.type.icon.collection"];
                    break;
                case "booster":
                    sprite = cardsAtlas["card.type.icon.booster"];
                    break;
                case "chest":
                    sprite = cardsAtlas["card.type.icon.chest"];
                    break;
            }

            textIcon.SetSprite(sprite, SpriteSetMode.textureAndSize);
            // Placement waits until the embed's final position is known. Top is the embed y plus
            // (0.033 × 1.14 − sprite height) screen heights, converted to pixels: with screen
            // height 1000 and a sprite height value of 0.03, about 7.6 pixels are added.
            embed.finalProcessing = (e) =>
            {
                textIcon.top = new Unit(e.position.y + (0.033f * offset - sprite.height.value) *
                    LanteTra.UI.GUI.active.screenHeight, SUnit.pixel);

                textIcon.left = new Unit(e.position.x, SUnit.pixel);
            };
            // Reserving the sprite's width keeps the following text from overlapping the icon.
            embed.width = sprite.width;
        }

        /// <summary>
        /// Builds a fill inside typeHolder whose width shows collection progress. progressRange
        /// comes from the item's GetProgressDelta for this card's count, with max clamped to 1, and
        /// the fill starts at min. For example, min 0.4 and max 1.3 give a 40% width and a max of
        /// 1.
        /// </summary>
        private void CreateProgressBar(CollectionItemCard card)
        {
            progressHolder = new Rect().Style("width:100%;height:100%;").AppendTo(typeHolder);
            // Tinted in overlay mode so AnimateProgress can flash it through the colour's alpha.
            progressFull = new TexturedRect().SetSprite(cardsAtlas["card.face.progress"], SpriteSetMode.textureAndSize)
                .Render_Tint(RMode_TintColor.overlay).Style("z-index:1;")
                .AppendTo(progressHolder) as TexturedRect;

            switch (card.item)
            {
                case CollectionItemID.paints:
                    progressRange = Paint.GetProgressDelta(card.count);
                    break;
                case CollectionItemID.styling:
                    progressRange = Styling.GetProgressDelta(card.count);
                    break;
                case CollectionItemID.wheels:
                    progressRange = Wheels.GetProgressDelta(card.count);
                    break;
            }
            if (progressRange.max > 1f)
                progressRange.max = 1f;
            progressHolder.width = new Percent(progressRange.min * 100f);
        }

        /// <summary>
        /// Grows the fill from progressRange.min towards max while flashing a green overlay, driven
        /// by a ProgressRoutine that passes normalized progress np to the callback. It returns at
        /// once for cards without a progress bar.
        /// </summary>
        public void AnimateProgress()
        {
            if (progressHolder == null)
                return;
            // Lifts the type label above the fill (z-index 1) so its text stays visible.
            typeLabel.zIndex = 3;
            AnimationCurve widthProgress = Common.CurveDeserealize("0:0:0:0;0.4405237:0.4883089:2.177098:2.177098;0.85:1:0:0");
            AnimationCurve overlayColor = Common.CurveDeserealize("0:0:0:1.254647;0.4:0.5018588:1.254647:0;0.85:0.5018588:0:-3.345724;1:0:-3.345724:-3.333333");
            AnimationCurve glowScale = Common.CurveDeserealize("0:0:0:3.333333;0.3:1:3.333333:-2.222222;0.39:0.8:-2.222222:1.90022;0.4952509:1:1.90022:-1.907959;0.6021182:0.7961016:-1.907959:1.890017;0.71:1:1.890017:-1.992477;0.8094915:0.8017654:-1.992477:1.462894;0.945:1:1.462894:-18.18182;1:0:-18.18182:-3.345724");

            // Declared before assignment so the lambda can refer to routine and stop it.
            ProgressRoutine routine = null;
            routine = new ProgressRoutine
            (
                (np) =>
                {
                    // Once the card has been removed, the routine stops instead of updating
                    // detached elements.
                    if(removed)
                    {
                        routine.Stop();
                        return;
                    }

                    // The width curve's value picks a point inside progressRange through
                    // GetLerpPosition, which is then applied as a percentage width.
                    progressHolder.width = new Percent(progressRange.GetLerpPosition(widthProgress.Evaluate(np)) * 100f);
                    progressFull.color = new Color(0.5f, 1, 0.5f, overlayColor.Evaluate(np));
                }, 2.0f
            );

            routine.Start();
        }


        /// <summary>
        /// Shows the card and restarts the fade routine; Update then raises alpha and zoom over
        /// about a third of a second.
        /// </summary>
        public BigCard FadeCardIn()
        {
            this.Show();
            this.routineProgress = 0;
            currentRoutine = Routine.fadeIn;

            return this;
        }

        /// <summary>
        /// Grants the bonus at most once: a second call returns early, so GetBonus never runs twice
        /// for one card. It then starts the flip and runs any openingHandle, so collection bars and
        /// chest reveals begin together with the flip.
        /// </summary>
        public BigCard OpenCard(CardSource source)
        {
            if (cardOpend)
                return this;

            cardInfo.GetBonus(source);
            cardOpend = true;

            currentRoutine = Routine.openningProcess;
            routineProgress = 0;

            if (openingHandle != null)
                openingHandle();

            return this;
        }

        public void PlayOpeningEffect()
        {
        }

        /// <summary>
        /// Sets the angle to π and shows only the back; SetCardRotation saves and restores its own
        /// angle around this call because this resets it.
        /// </summary>
        public BigCard TurnToShirt()
        {
            turnedToShirt = true;
            currentAngle = 3.1415925f;
            cardFace.Hide();
            cardShirt.Show();
            return this;
        }

        /// <summary>
        /// Face side: angle 0, back hidden.
        /// </summary>
        public BigCard TurtToFace()
        {
            turnedToShirt = false;
            currentAngle = 0;
            cardFace.Show();
            cardShirt.Hide();
            return this;
        }

        /// <summary>
        /// Stores the zoom but reapplies it right away only when idle; during fade and opening,
        /// Update passes cardZoom itself.
        /// </summary>
        public BigCard SetCardZoom(float zoom)
        {
            cardZoom = zoom;
            UpdateIdlePerspective();
            return this;
        }

        

        /// <summary>
        /// Wraps the angle into [0, 2π) with Mathf.Repeat and shows the back only for angles
        /// strictly between π/2 and 3π/2. For example, −1 wraps to about 5.28 and shows the face,
        /// while 3.5 shows the back. It then rotates the card around its centre using the stored
        /// zoom.
        /// </summary>
        public BigCard SetCardRotation(float cardAngle)
        {
            currentAngle = Mathf.Repeat(cardAngle, 6.28318f);
            bool shirtEnabled = currentAngle > 1.57079f && currentAngle < 4.71238f;
            if (turnedToShirt != shirtEnabled)
            {
                turnedToShirt = shirtEnabled;
                // TurnToShirt and TurtToFace overwrite currentAngle, so the requested angle is
                // saved here and restored after them.
                float cAngle = currentAngle;
                if (shirtEnabled)
                    TurnToShirt();
                else
                    TurtToFace();
                currentAngle = cAngle;
            }

            Vector2 pivot = v2Position + v2Size * 0.5f;
            SetPerspectiveRotation(new PerspectiveParams(pivot, new Vector2(0, currentAngle), 0.5f, cardZoom));

            return this;
        }

        /// <summary>
        /// Resets rotation to zero around the centre. It does nothing outside idle, so a running
        /// routine keeps control of the perspective.
        /// </summary>
        private void UpdateIdlePerspective()
        {
            if (currentRoutine == Routine.idle)
            {
                Vector2 pivot = v2Position + v2Size * 0.5f;
                SetPerspectiveRotation(new PerspectiveParams(pivot, Vector2.zero, 0f, cardZoom));
            }
        }

        /// <summary>
        /// The perspective pivot is the card centre, so moving the card flags a re-rotation for the
        /// next Update.
        /// </summary>
        public override Element SetPosition(Vector2 nPos)
        {
            Element result = base.SetPosition(nPos);
            needUpdateAngle = true;
            return result;
        }

        /// <summary>
        /// Advances the active routine and applies its perspective, then re-applies rotation if the
        /// card has moved.
        /// </summary>
        public override void Update()
        {
            base.Update();
            Vector2 pivot = v2Position + v2Size * 0.5f;

            switch (currentRoutine)
            {
                // Fade-in advances at 3 per second, about a third of a second in all. Alpha
                // follows the eased progress, and zoom goes from 0.8 to 1 times cardZoom.
                case Routine.fadeIn:
                    routineProgress += Time.deltaTime * 3f;
                    if (routineProgress >= 1)
                    {
                        currentRoutine = Routine.idle;
                        routineProgress = 1;
                    }
                    float p = CurvesPrefab.smoothStop.Evaluate(routineProgress);
                    Color c = new Color(1, 1, 1, p);
                    SetPerspectiveRotation(new PerspectiveParams(pivot, 
                        new Vector2(0, currentAngle), 0f, (0.8f + p * 0.2f) * cardZoom));
                    color = c;

                    break;

                // Opening advances at 1.4 per second, about 0.71 seconds in all. The angle is π
                // plus eased progress times π, so it starts on the back; eased progress of 1 gives
                // 2π, which SetCardRotation wraps to 0 and the face shows, with zoom at 1.2. On
                // the last frame idle is set first, so SetCardZoom's idle reset runs, and
                // SetCardRotation then replaces it.
                case Routine.openningProcess:
                    routineProgress += Time.deltaTime * 1.4f;
                    if (routineProgress >= 1)
                    {
                        currentRoutine = Routine.idle;
                        routineProgress = 1;
                    }
                    float lp = CurvesPrefab.smoothInertial.Evaluate(routineProgress);
                    SetCardZoom(1 + lp * 0.2f);
                    SetCardRotation(lp * 3.14159f + 3.14159f);

                    break;
            }

            if (needUpdateAngle)
            {
                needUpdateAngle = false;
                SetCardRotation(currentAngle);
            }
        }
    }
}
