/*
 * Shows the bonus cards won in a race face down, shuffles them with a two-phase animation and lets
 * the player open one for free and, when not blocked, a second one for 20 gold. Execute builds one
 * BigCard per BonusCard, registers Update with the application loop and calls FadeIn, which queues
 * the card fade-ins and then the switch to mix phase 1. Update runs a small state machine over
 * currentRoutine and routineProgress. Phase 1 ends by reordering cardsGUI at random, and phase 2
 * ends in PrepareTapEvents, which binds taps to OpenCard. Remove unregisters the updater, releases
 * the card atlas and reports completion, and it is the tap action of every Next button.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Cards;

namespace DB.GUI.Race.RaceEnded
{
    public class RandomCardScreen : Activty.RewardAction
    {
        /// <summary>
        /// Card views in on-screen slot order; the mix step reorders this array, so an index is a
        /// screen position, not the BonusCard the view was built from.
        /// </summary>
        public BigCard[] cardsGUI;
        /// <summary>
        /// Update acts on initFade, mixPhase_1 and mixPhase_2 only; in idle and waitSelect it does
        /// nothing.
        /// </summary>
        enum Routine
        {
            idle,
            initFade,
            mixPhase_1,
            mixPhase_2,
            waitSelect
        }
        private DB.Cards.BonusCard[] cards;
        private ButtonNext buttonNext;
        private Label additionalCardLabel;
        /// <summary>
        /// Raised only after a tap really opened a card, with the card that opened, which can be
        /// forcedCard rather than the tapped one.
        /// </summary>
        public event Action<BigCard> onCardOpened;
        /// <summary>
        /// While set and still closed, a tap on any other card opens this one instead (see
        /// OpenCard).
        /// </summary>
        public BigCard forcedCard;

        private Element parentNode;
        private LanteTra.UpdatableObject upObject;
        private Routine currentRoutine;
        private float routineProgress;
        private AnimationCurve curve_Z_Offset;
        private AnimationCurve curve_Y_Offset_Phase_1;
        private AnimationCurve curve_Y_Offset_Phase_2;
        private AnimationCurve curve_Rotate_Phase_1;
        private AnimationCurve curve_Rotate_Phase_2;
        private DB.Race.RaceMember player;
        /// <summary>
        /// Horizontal gap between neighbouring slots in screen heights, set in FadeIn by card
        /// count.
        /// </summary>
        private float cardPosition_offset;
        /// <summary>
        /// Slot index of the centre, (count - 1) / 2, so slot positions are symmetric around zero.
        /// </summary>
        private float cardPosition_middle;
        /// <summary>
        /// Set by either preopen method and never cleared; it stops the paid second card and the
        /// label offering it.
        /// </summary>
        private bool blockSecondCards;
        /// <summary>
        /// While set, a Next button created in OpenCard starts disabled instead of fading in.
        /// </summary>
        private bool buttonBlocked;
        /// <summary>
        /// Cards opened by taps: 0 allows the free open, 1 the paid one, and any higher value
        /// ignores taps.
        /// </summary>
        private int openedCardsCount;
        
        public RandomCardScreen(Element parent, DB.Cards.BonusCard[] cards, DB.Race.RaceMember player)
        {
            this.player = player;
            parentNode = parent;
            parentNode = parent;
            this.cards = cards;

            // Locks the card atlas under the name "cards"; Remove unlocks that same name.
            LanteTra.UI.Atlas cardAtlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/cards/", "cards");
        }

        protected override void Execute(Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);
            // Views are built when the action runs, each hidden at first, with a z-index that
            // grows with the slot (10, 20, 30 for three cards).
            cardsGUI = new BigCard[cards.Length];
            for (int i = 0; i < cardsGUI.Length; i++)
            {
                BigCard card = new BigCard(cards[i]);
                cardsGUI[i] = card;
                card.AppendTo(parentNode).Hide();
                card.zIndex = i * 10 + 10;
            }

            // currentRoutine is still idle here, so the registered Update does nothing until
            // FadeIn sets a state, by which time the curves below exist.
            upObject = new LanteTra.UpdatableObject(Update);
            routineProgress = 0;
            LanteTra.Application.RegisterUpdatableObject(upObject);

            curve_Z_Offset = LanteTra.Tools.Unity.Common.CurveDeserealize("0.0009165902:0:0.4198484:0.4198484;0.4014249:0.9596077:-0.03248453:-0.03248453;0.8:0:0:0");
            curve_Y_Offset_Phase_1 = LanteTra.Tools.Unity.Common.CurveDeserealize("0:1:0:0;0.801465:0.1722404:-1.534717:-1.534717;0.9972503:0.04938271:-0.1282771:-0.1282771");
            curve_Rotate_Phase_1 = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:2.028174:2.028174;0.2166673:0.2822299:0.4656695:0.4656695;0.7675297:0.3607073:0.2916157:0.2916157;0.8269054:0.449472:2.130299:2.130299;1:1:0.5841071:0.5841071");//кривая разворота первой фазы
            curve_Y_Offset_Phase_2 = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0.05000001:0:0;0.2:-0.05:-1.534717:-1.534717;1:-1:-0.1282771:-0.1282771");
            curve_Rotate_Phase_2 = LanteTra.Tools.Unity.Common.CurveDeserealize("0:1:1.820149:1.820149;1:2:0.3018344:0.3018344");
            
            FadeIn();
        }

        public void FadeIn()
        {
            currentRoutine = Routine.initFade;
            routineProgress = 0f;
            LanteTra.ActionSequence fadeSequence = new ActionSequence(10, true);

            // With three cards the middle is 1 and the offset 0.35, giving centres of -0.35, 0 and
            // 0.35 screen heights; with two cards, 0.5 and 0.45 give -0.225 and 0.225. Counts
            // outside 1 to 3 leave the offset as it was.
            cardPosition_middle = (float)(cardsGUI.Length - 1) / 2f;
            switch (cardsGUI.Length)
            {
                case 1:
                    cardPosition_offset = 0;
                    break;
                case 2:
                    cardPosition_offset = 0.45f;
                    break;
                case 3:
                    cardPosition_offset = 0.35f;
                    break;
            }
            for (int i = 0; i < cardsGUI.Length; i++)
            {
                DB.GUI.BigCard card = cardsGUI[i];
                card.center = new Unit((i - cardPosition_middle) * cardPosition_offset, SUnit.screenHeight);
                card.middle = 0f.un();                
                // The card is declared inside the loop, so each queued lambda fades its own card;
                // the start of mix phase 1 is queued after all of them.
                fadeSequence.Add(0.1f, () => card.FadeCardIn());
            }
            fadeSequence.Add(1.7f, () => StartMixPhase_1());
        }

        private void StartMixPhase_1()
        {
            routineProgress = 0f;
            currentRoutine = Routine.mixPhase_1;
        }


        /// <summary>
        /// Stops Update, unlocks the atlas locked in the constructor and calls the base Complited.
        /// </summary>
        public void Remove()
        {
            LanteTra.Application.RemoveUpdatableObject(upObject);
            LanteTra.UI.Atlas.UnlockTemporary("cards");
            Complited();
        }

        /// <summary>
        /// Progress in the mix phases grows by UnityEngine.Time.deltaTime times 2.2, so each phase
        /// lasts about 1 / 2.2 ≈ 0.45 s.
        /// </summary>
        public void Update(float dT)
        {
            switch (currentRoutine)
            {
                case Routine.idle:
                    break;
                case Routine.initFade:
                    routineProgress = UnityEngine.Time.deltaTime * 0.5f;
                    break;
                case Routine.mixPhase_1:
                    routineProgress += UnityEngine.Time.deltaTime * 2.2f;
                    // At the end of phase 1, progress restarts at 0 for phase 2 and the slots are
                    // shuffled by 20 random swaps; with a single card the loop is skipped.
                    if (routineProgress >= 1)
                    {
                        routineProgress = 0;
                        currentRoutine = Routine.mixPhase_2;
                        //mixing
                        for (int i = 0; cardsGUI.Length > 1 && i < 20; i++)
                        {
                            // Integer Range excludes its upper bound, so with three or more cards
                            // one of three swaps among slots 0 to 2 is picked, and with two cards
                            // case 0 is always picked.
                            switch (UnityEngine.Random.Range(0, cardsGUI.Length > 2 ? 3 : 1))
                            {
                                case 0:
                                    {
                                        DB.GUI.BigCard transit = cardsGUI[1];
                                        cardsGUI[1] = cardsGUI[0];
                                        cardsGUI[0] = transit;
                                        break;
                                    }
                                case 1:
                                    {
                                        DB.GUI.BigCard transit = cardsGUI[2];
                                        cardsGUI[2] = cardsGUI[0];
                                        cardsGUI[0] = transit;
                                        break;
                                    }
                                case 2:
                                    {
                                        DB.GUI.BigCard transit = cardsGUI[1];
                                        cardsGUI[1] = cardsGUI[2];
                                        cardsGUI[2] = transit;
                                        break;
                                    }
                            }
                        }                        

                        // z-index is reassigned by new slot so stacking follows the shuffled
                        // order.
                        for (int i = 0; i < cardsGUI.Length; i++)
                        {
                            DB.GUI.BigCard card = cardsGUI[i];
                            card.zIndex = i * 10 + 10;
                        }

                    }
                    else
                    {
                        for (int i = 0; i < cardsGUI.Length; i++)
                        {
                            DB.GUI.BigCard card = cardsGUI[i];
                            // Each centre is its FadeIn position scaled by the phase-1 curve. Zoom
                            // is 1 + curve * (i - middle) * 0.1, so with three cards slot 0
                            // shrinks and slot 2 grows by a tenth of the curve value.
                            card.center = new Unit((i - cardPosition_middle) * cardPosition_offset * curve_Y_Offset_Phase_1.Evaluate(routineProgress), SUnit.screenHeight);                            
                            card.SetCardZoom(1f + (curve_Z_Offset.Evaluate(routineProgress) * ((float)i - cardPosition_middle) * 0.1f));
                        }
                        // All cards share one angle, the curve value times -1.57; a curve value of
                        // 1 gives -1.57.
                        float angle = (curve_Rotate_Phase_1.Evaluate(routineProgress) * -1.57f);
                        SetAllCardRotations(angle);
                    }
                    break;
                case Routine.mixPhase_2:
                    routineProgress += UnityEngine.Time.deltaTime * 2.2f;
                    if (routineProgress >= 1)
                    {
                        // Clamping lets this frame still place the cards at the end of the curves.
                        // PrepareTapEvents then switches to waitSelect, which stops further
                        // updates.
                        routineProgress = 1;
                        PrepareTapEvents();
                    }
                    for (int i = 0; i < cardsGUI.Length; i++)
                    {
                        DB.GUI.BigCard card = cardsGUI[i];
                        card.center = new Unit((i - cardPosition_middle) * cardPosition_offset * curve_Y_Offset_Phase_2.Evaluate(routineProgress), SUnit.screenHeight);
                    }

                    float angle_phase_2 = (curve_Rotate_Phase_2.Evaluate(routineProgress) * -1.57f);
                    SetAllCardRotations(angle_phase_2);
                    break;
            }
        }

        private void SetAllCardRotations(float angle)
        {
            for (int i = 0; i < cardsGUI.Length; i++)
            {
                DB.GUI.BigCard card = cardsGUI[i];
                card.SetCardRotation(angle);
            }
        }

        private void PrepareTapEvents()
        {
            // The state is switched before the player object is told, and taps are bound only to
            // cards still closed after that call.
            currentRoutine = Routine.waitSelect;
            player.RandomCardPreopen(this);
            for (int i = 0; i < cardsGUI.Length; i++)
            {
                // Per-iteration copy of i, so each handler opens its own slot instead of the
                // loop's final index.
                int closureIndex = i;
                DB.GUI.BigCard card = cardsGUI[closureIndex];
                if (!card.cardOpend)
                    card.OnTap((s, e) => { OpenCard(closureIndex); });
            }
        }


        public void PreopenCard()
        {
            blockSecondCards = true;
            // Picks any slot with equal chance and blocks the paid second card.
            BigCard randomCard = cardsGUI[UnityEngine.Random.Range(0, cardsGUI.Length)];
            randomCard.OpenCard(Cards.CardSource.race);
        }
        
        /// <summary>
        /// Opens every card and shows the Next button at once, so moving on needs no tap on a card.
        /// </summary>
        public void PreopenAllCard()
        {
            blockSecondCards = true;
            for (int i = 0; i < cardsGUI.Length; i++)
            {
                BigCard randomCard = cardsGUI[i];
                randomCard.OpenCard(Cards.CardSource.race);
            }
            buttonNext = new ButtonNext(Localization.GetString("race.ending.bonuscard.takecards"), Remove).Style(
               "width:0.4473sh;" +
               "bottom:0.100sh;" +
               "right:0.2105sh;"
               ).AppendTo(parentNode).FadeIn(0.5f) as ButtonNext;
        }

        public void BlockNextButton()
        {
            // Only sets the flag; it affects a Next button created later in OpenCard, not one that
            // already exists.
            buttonBlocked = true;
        }

        public void UnlockNextButton()
        {
            // Enables the button only if one was already created.
            buttonBlocked = false;
            if (buttonNext != null) buttonNext.Disable(false);
        }

        private void OpenCard(int index)
        {
            BigCard card = cardsGUI[index];
            // index is a slot in the shuffled cardsGUI; a tap on an open card is ignored.
            if (card.cardOpend) return;

            // The tapped card and the forced card swap screen positions and the forced card opens
            // instead, so it appears where the player tapped.
            if (forcedCard != null && !forcedCard.cardOpend && card != forcedCard)
            {
                Unit savedcCenter = card.center;
                card.center = forcedCard.center;
                forcedCard.center = savedcCenter;
                card = forcedCard;
            }
            // The first open is free. Unless a preopen set the block, a label offers a second
            // card, and the Next button starts disabled under buttonBlocked or fades in otherwise.
            if (openedCardsCount == 0)
            {
                card.OpenCard(Cards.CardSource.race);
                openedCardsCount++;

                if (!blockSecondCards)
                {
                    additionalCardLabel = new Label(0.045f.sh(), TextAlign.center, TextVAlign.top, null).SetEmbedProcess(Helpers.DescIconDrow_StartRace).SetText(Localization.GetString("race.ending.bonuscard.addcard"))
                        .Style(
                            "width:0.92sh;" +
                            "height:0.1sh;" +
                            "center:0px;" +
                            "bottom:0.18sh;"
                        ).AppendTo(parentNode).FadeIn(0.25f) as Label;
                }
                buttonNext = new ButtonNext(Localization.GetString("race.ending.bonuscard.takecards"), Remove).Style(
                    "width:0.4473sh;" +
                    "bottom:0.100sh;" +
                    "right:0.2105sh;"
                    ).AppendTo(parentNode) as ButtonNext;
                if (buttonBlocked)
                {
                    buttonNext.Disable(true);
                }
                else
                {
                    buttonNext.FadeIn(0.25f);
                }
            }
            else if (openedCardsCount == 1)
            {
                // additionalCardLabel exists past this return: the block only ever turns on, so if
                // it is off now it was off at the first open, when the label was made.
                if (blockSecondCards) return;
                // With less than 20 gold the popup gets the shortfall, for example 5 when holding
                // 15, and the method returns without opening a card or raising onCardOpened.
                if (Progress.PlayerState.gold >= 20)
                {
                    card.OpenCard(Cards.CardSource.race);
                    additionalCardLabel.FadeRemove(0.5f);
                    openedCardsCount++;
                    Progress.PlayerState.AddGold(-20);
                    Metrics.LogEvent("race.ending.secondCard");
                    if (buttonBlocked)
                    {
                        // If the button was created disabled under the block, buying the second
                        // card enables it.
                        buttonNext.Disable(false);
                    }
                }
                else
                {
                    //info popup
                    new Popup.NeedMoreGold(20 - Progress.PlayerState.gold, false);
                    return;
                }
            }
            else
                return;

            // Reached only after one of the two branches opened a card.
            if (onCardOpened != null) onCardOpened(card);
        }
    }
}
