/*
 * Runs the chest-opening screen: it generates and grants the chest's cards, freezes the
 * environment camera behind a pushed GUI root, and places the chest model in a 3D studio. After
 * flipTime a staged fade builds the card container, and a FirstCard intro hands off to the
 * prebuilt BigCards, which spread out and flip. After 2 × flipTime a tap label appears, and a tap
 * executes the rewards. Remove then releases everything the constructor took and raises
 * onComplited. The construction order matters because CreateCardHolder relies on the pushed root
 * and on cards and cardsGUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Cards;
using DB.Chest;
using DB.Events;

namespace DB.GUI.Chests
{
    using CA = LanteTra.UI.Animations;
    using SUnit = LanteTra.UI.SUnit;
    using Environment = LanteTra.Environment;
    using GUI = LanteTra.UI.GUI;
    using Event = LanteTra.UI.Event;

    public class ChestOpening
    {
        #region Delegates

        /// <summary>
        /// Raised once, after rewards are executed and Remove has torn the screen down.
        /// </summary>
        public event Action onComplited;

        #endregion

        #region Setting

        /// <summary>
        /// Base duration that the staged fade-in of the card container scales by its fractions.
        /// </summary>
        const float fadeTime = 0.85f;
        const float flipTime = 1.5f;

        #endregion

        #region Vars

        /// <summary>
        /// Set by each constructor call and not reset by Remove.
        /// </summary>
        public static ChestOpening current;

        private DB.Chest.Chest chest = null;

        private Environment currentEnvironment = null;
        private Atlas cardAtlas = null;

        private ScrollingZoneHorizontal cardHolder = null;

        /// <summary>
        /// Generated chest content, whose order is kept by cardsGUI and by the spread layout.
        /// </summary>
        private List<BonusCard> cards = null;

        private MainGameCamera environmentCamera = null;

        private GUI currentGUI = null;

        private GameObject studioGO = null;
        private GameObject chestGO = null;

        private Element background = null;

        /// <summary>
        /// One BigCard per entry in cards, at the same index; built hidden and face-down, and
        /// attached only after the intro card finishes.
        /// </summary>
        private BigCard[] cardsGUI = null;

        #endregion

        #region Construct

        /// <summary>
        /// Lock, load and push calls here are each undone in Remove, so adding a resource means
        /// releasing it there too.
        /// </summary>
        public ChestOpening(DB.Chest.Chest chest, Action onComplited)
        {
            ChestOpening.current = this;
            this.onComplited = onComplited;
            this.chest = chest;

            cardAtlas = Atlas.LockTemporary("texture/gui/atlas/cards/", "cards");
            BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big");
            
            currentEnvironment = Environment.current;
            // Keeps an escape handler that returns false on the stack while the screen is open;
            // PopEscapeAction in Remove removes it.
            currentEnvironment.PushEscapeAction(() => { return false; });

            CreateBaseGUI();
            CreateChestContent();
            CreateChestStudio();

            // Delays the container and card UI by flipTime; CreateCardHolder needs cards and
            // cardsGUI, which CreateChestContent has already filled.
            ActionSequence sequence = new ActionSequence(5, true);
            sequence.Add(ChestOpening.flipTime, () => CreateCardHolder());
        }

        #endregion

        #region Content

        /// <summary>
        /// Generates the cards, runs the chest processing, builds their GUI and enables rewards.
        /// </summary>
        void CreateChestContent()
        {
            cards = chest.CreateContent();

            // Any exception from the processing, the GUI build or the reward enabling is caught
            // here, so the per-card bonuses below are still granted.
            try
            {
                Manager.Chest_OpeningProcessing(chest, cards);
                CreateCardGUI();

                Activty.RewardAction.EnableRewards();
            }
            catch { }

            // Bonuses are granted whenever content exists, even if the block above threw part way.
            if (cards != null)
                foreach (BonusCard card in cards)
                    card.GetBonus(CardSource.chest);
        }

        #endregion

        #region CreateSceneComponents
        
        /// <summary>
        /// Stops the world camera after a screen capture and pushes a new GUI root, so AppendToRoot
        /// calls later land on this screen's layer.
        /// </summary>
        void CreateBaseGUI()
        {
            environmentCamera = currentEnvironment.GetCamera();
            RenderTexture capture = environmentCamera.CaptureScreenAndStopRendering();

            currentGUI = currentEnvironment.gui;
            currentGUI.PushRoot();

            new TopBar(Environment.current, true);
        }

        void CreateChestStudio()
        {
            studioGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("models/chest/studio"));
            Transform studioTransform = studioGO.transform;

            studioTransform.position = Vector3.zero;
            studioTransform.rotation = Quaternion.identity;
            
            CreateChest();
        }
        
        void CreateChest()
        {
            // The prefab path is built from the chest's model value, so each model needs a
            // matching resource.
            chestGO = UnityEngine.Object.Instantiate(Resources.Load("models/chest/chest_" + chest.chestModel)) as GameObject;
            Transform chestTransform = chestGO.GetComponent<Transform>();
            chestTransform.position = Vector3.zero;
        }

        /// <summary>
        /// Builds the darkened background, the tiled container, its borders, the splitter and the
        /// title. Every piece starts as transparent white (#fff0) and is faded to opaque white on a
        /// staged timeline.
        /// </summary>
        void CreateCardHolder()
        {
            float screenHeight = GUI.active.screenHeight;
            
            Atlas atlas = Atlas.Get("shared");
            AtlasSprite styleSprite = atlas["screen.shader"];

            // Tile size scales with screen height, so the pattern density stays the same across
            // resolutions.
            background = new TileTextureRect().SetTexture(styleSprite.texture, styleSprite.uv, new Vector2(0.1f, 0.07f) * screenHeight).Style("width:100%;height:100%;z-index:10;color:#fff0;").AppendToRoot();
            background.Animate(0.425f, new CA.Color(UnityEngine.Color.white));

            styleSprite = cardAtlas["chest.contener.tile"];
            Element holder = new TileTextureRect().SetTexture(styleSprite.texture, styleSprite.uv, new Vector2(0.15f, 0.15f) * screenHeight).Style("width:100%;height:0.4513sh;top:0.2631sh;color:#fff0;").AppendTo(background);

            Element topBorder = new TexturedRect().SetSprite(cardAtlas["chest.contener.top"], SpriteSetMode.textureAndSize).Style("width:100%;top:-0.071sh;color:#fff0;").SetOuter(background).AppendTo(holder);
            Element bottomBorder = new TexturedRect().SetSprite(cardAtlas["chest.contener.bottom"], SpriteSetMode.textureAndSize).Style("width:100%;bottom:-0.074sh;color:#fff0;").SetOuter(background).AppendTo(holder);

            Element splitter = new TexturedRect().SetSprite(cardAtlas["chest.title.splitter"], SpriteSetMode.textureAndSize).Style("width:1.15sh;top:0.175sh;color:#fff0;").AppendTo(background);

            Element titleLabel = new Label(new ScreenHeight(0.057f), TextAlign.left, TextVAlign.top).SetText(Localization.GetString("chest.opening.containt")).Style("top:0.185sh;width:1.15sh;left:0.3sh;color:#fff0;").AppendTo(background);

            // Steps are added in increasing time order with fadeTime 0.85: holder 0.2975, splitter
            // 0.3825, borders 0.4675, intro card 0.7225, title 0.8075, then the tap prompt at 3.0.
            ActionSequence sequence = new ActionSequence(10, true);
            sequence.Add(fadeTime * 0.35f, () =>
            {
                holder.Animate(fadeTime * 0.35f, new CA.Color(UnityEngine.Color.white));
            });

            sequence.Add(fadeTime * 0.45f, () =>
            {
                splitter.Animate(fadeTime * 0.3f, new CA.Color(UnityEngine.Color.white));
            });

            sequence.Add(fadeTime * 0.55f, () =>
            {
                topBorder.Animate(fadeTime * 0.35f, new CA.Color(UnityEngine.Color.white));
                bottomBorder.Animate(fadeTime * 0.35f, new CA.Color(UnityEngine.Color.white));
            });

            sequence.Add(fadeTime * 0.85f, () =>
            {
                // Placed at the same top and left as every BigCard, so the intro ends where the
                // real cards appear; its completion starts the spread.
                FirstCard card = new FirstCard(() => PrepareCardGUI()).Style("top:0.06sh;left:0.1973sh;").AppendTo(holder) as FirstCard;
            });


            sequence.Add(fadeTime * 0.95f, () =>
            {
                titleLabel.Animate(fadeTime * 0.6f, new CA.Color(UnityEngine.Color.white), new CA.Left(0.1f));
            });

            // Tapping is enabled only at this last step, so the screen cannot be closed before the
            // cards have been shown.
            sequence.Add(ChestOpening.flipTime * 2f, () =>
            {
                Element tapLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("chest.opening.tapToContinue")).Style("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;").AppendTo(background).Hide().FadeIn(0.3f);

                background.onTap += ContinueTap;
            });

            sequence.CalculateDeleys();

            // Built before the timed steps run; scrolling stays blocked until the flip routine in
            // PrepareCardGUI completes.
            cardHolder = new ScrollingZoneHorizontal().Style("width:100%;height:100%;").AppendTo(holder) as ScrollingZoneHorizontal;
            cardHolder.BlockScrilling(true);
        }

        void ContinueTap(Element pSender, Event pEvent)
        {
            // Unsubscribing first stops a second tap from starting reward execution again while it
            // is running.
            pSender.onTap -= ContinueTap;
            
            Activty.RewardAction.ExecuteRewards(background, () =>
            {
                Activty.RewardAction.DesableRewards();
                Remove();
                if (onComplited != null)
                    onComplited();
            });
        }

        /// <summary>
        /// The z-index steps of 6 give later cards higher values, and Hide keeps them invisible
        /// until the intro card completes.
        /// </summary>
        void CreateCardGUI()
        {
            cardsGUI = new BigCard[cards.Count];

            for (int i = 0; i < cards.Count; i++)
            {
                BonusCard card = cards[i];

                BigCard cardGUI = new BigCard(card);
                cardGUI.Style("top:0.06sh;left:0.1973sh;");
                cardGUI.zIndex = i*6;

                cardGUI.TurnToShirt();
                cardGUI.Hide();

                cardsGUI[i] = cardGUI;
            }
        }

        /// <summary>
        /// Attaches all cards, sizes the scroll area and runs one flipTime routine that slides them
        /// apart and flips each one in turn.
        /// </summary>
        void PrepareCardGUI()
        {
            float screenHeight = GUI.active.screenHeight;

            // Each card takes 0.29 screen heights plus a 0.05 margin; with 3 cards, sp = 0.05 +
            // 0.87 = 0.92 screen heights.
            float sp = 0.05f + cards.Count * 0.29f;
            float size = sp * screenHeight;

            cardHolder.scrollingZoneSize = size;

            foreach (BigCard card in cardsGUI)
            {
                card.Show().AppendTo(cardHolder);
            }

            // This staggers the flips: with 3 cards the offset is about 0.133, so card 0 flips
            // over progress 0.3–0.6 and card 2 over about 0.567–0.867.
            float rotationOffset = 0.4f / cards.Count;
            float rotationLength = 0.3f;
            
            ProgressRoutine routine = new ProgressRoutine((progress) =>
            {
                // Scaling by 1.3 makes the slide finish at progress ≈ 0.77, before the later flips
                // end.
                float sProg = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, Mathf.Clamp(progress * 1.3f, 0, 1));

                for (int i = 0; i < cards.Count; i++)
                {
                    BigCard card = cardsGUI[i];

                    // Each card slides from the shared stacked left of 0.1973 sh to its slot 0.05
                    // + i × 0.29 sh, which is the same spacing used for the scroll size.
                    float xPos = Mathf.Lerp(0.1973f, 0.05f + i * 0.29f, sProg);
                    
                    card.left = new ScreenHeight(xPos);

                    // Rotation goes from π to 0 (a half turn) over rotationLength, eased, once
                    // progress passes i × rotationOffset + rotationLength.
                    float rProg = Mathf.Clamp((progress - i * rotationOffset - rotationLength) / rotationLength, 0, 1);
                    card.SetCardRotation(Mathf.Lerp(Mathf.PI, 0, LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, rProg)));
                }
            }, flipTime);

            // Only after every card has settled are the cards' progress animations started and
            // scrolling unlocked.
            routine.onComplited = () =>
            {
                foreach (BigCard card in cardsGUI)
                    card.AnimateProgress();

                cardHolder.BlockScrilling(false);
            };

            routine.Start();
        }

        /// <summary>
        /// Undoes the constructor in order: destroys the scene objects, resumes the camera, pops
        /// the GUI root, unlocks the card atlas, unloads the icon bundle and pops the escape
        /// action.
        /// </summary>
        void Remove()
        {
            UnityEngine.Object.Destroy(chestGO);
            UnityEngine.Object.Destroy(studioGO);

            environmentCamera.ContinueRendering();

            currentGUI.PopRoot();

            LanteTra.UI.Atlas.UnlockTemporary("cards");
            BundleManager.UnloadBundle("icon_big");

            currentEnvironment.PopEscapeAction();
        }

        #endregion
    }
}
