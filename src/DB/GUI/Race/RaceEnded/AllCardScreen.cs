/*
 * Shows every bonus card from a race as one reward step. Execute builds one hidden BigCard per
 * BonusCard on the parent element. FadeIn lays the cards out in a row and queues a timed
 * ActionSequence: each card fades in showing its back, then each card opens, and finally a next
 * button appears. Pressing that button calls Remove, which releases the card atlas locked in
 * Execute and calls Complited to hand control back to the reward chain.
 */
using UnityEngine;
using System;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB;
using DB.GUI.Race.RaceEnded;
using DB.GUI.Race.RaceEnded.Results;
using DB.GUI;
using DB.Activty;
using DB.Cards;

namespace DB.GUI.Race.RaceEnded
{
    public class AllCardScreen : RewardAction
    {
        BigCard[] cardsGUI;
        BonusCard[] cards;
        AnimationCurve curve_Z_Offset;
        AnimationCurve curve_Y_Offset_Phase_1;
        AnimationCurve curve_Y_Offset_Phase_2;
        AnimationCurve curve_Rotate_Phase_1;
        AnimationCurve curve_Rotate_Phase_2;
        ButtonNext buttonNext;
        Element parentNode;
        public AllCardScreen(Element parent, BonusCard[] cards)
        {
            this.cards = cards;
            parentNode = parent;
        }
        protected override void Execute(Action onComplited, Element parentElement)
        {
            base.Execute(onComplited, parentElement);
            curve_Z_Offset = Common.CurveDeserealize("0.0009165902:0:0.4198484:0.4198484;0.4014249:0.9596077:-0.03248453:-0.03248453;0.8:0:0:0");
            curve_Y_Offset_Phase_1 = Common.CurveDeserealize("0:1:0:0;0.801465:0.1722404:-1.534717:-1.534717;0.9972503:0.04938271:-0.1282771:-0.1282771");
            curve_Rotate_Phase_1 = Common.CurveDeserealize("0:0:2.028174:2.028174;0.2166673:0.2822299:0.4656695:0.4656695;0.7675297:0.3607073:0.2916157:0.2916157;0.8269054:0.449472:2.130299:2.130299;1:1:0.5841071:0.5841071");
            curve_Y_Offset_Phase_2 = Common.CurveDeserealize("0:0.05000001:0:0;0.2:-0.05:-1.534717:-1.534717;1:-1:-0.1282771:-0.1282771");
            curve_Rotate_Phase_2 = Common.CurveDeserealize("0:1:1.820149:1.820149;1:2:0.3018344:0.3018344");

            this.cardsGUI = new BigCard[this.cards.Length];

            Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/cards/", "cards");

            for (int i = 0; i < this.cardsGUI.Length; i++)
            {
                BigCard card = new BigCard(this.cards[i]);
                this.cardsGUI[i] = card;
                // Cards start hidden. Only the FadeCardIn actions queued in FadeIn show them.
                card.AppendTo(this.parentNode).Hide();
                
                // Later cards stack above earlier ones: three cards get z-indexes 10, 20 and 30.
                card.zIndex = i * 10 + 10;
            }
         
            FadeIn();
        }

        float cardPosition_middle;
        float cardPosition_offset;
        public void FadeIn()
        {
            ActionSequence actions = new ActionSequence(10, true);

            // Index of the middle slot, which keeps the row centred: three cards give 1 and two
            // cards give 0.5.
            cardPosition_middle = (float)(this.cardsGUI.Length - 1) / 2f;

            switch (cardsGUI.Length)
            {
                case 1:
                    cardPosition_offset = 0;
                    break;
                case 2:
                    cardPosition_offset = 0.450f;
                    break;
                case 3:
                    cardPosition_offset = 0.35f;
                    break;

            }

            for (int i = 0; i < this.cardsGUI.Length; i++)
            {
                BigCard card = cardsGUI[i];

                // Horizontal position in screen heights. With three cards and offset 0.35, indexes
                // 0, 1 and 2 land at -0.35, 0 and 0.35. With two cards and offset 0.45, they land
                // at -0.225 and 0.225.
                card.center = new Unit(((float)i - this.cardPosition_middle) * cardPosition_offset, SUnit.screenHeight);
                card.middle = new Unit(0f);

                // card is declared inside the loop, so each lambda captures its own card rather
                // than the last one.
                actions.Add(0.1f, () =>
                {
                    card.FadeCardIn();
                    card.TurnToShirt();
                });
            }

            // Openings are queued only after every card's fade-in, so all cards show their backs
            // before the first one turns over.
            for (int i = 0; i < this.cardsGUI.Length; i++)
            {
                BigCard card = cardsGUI[i];
                actions.Add(0.3f, () =>
                {
                    card.OpenCard(CardSource.race);
                }
                );
            }

            actions.Add(.5f, () =>
            {
                // Remove is passed as the press callback, so pressing the button ends this reward
                // step.
                buttonNext = new ButtonNext(Localization.GetString("race.ending.bonuscard.takecards"), Remove).Style("width:0.4473sh;bottom:0.100sh;right:0.2105sh;").AppendTo(parentNode).FadeIn(0.5f) as ButtonNext;
            }
            );
        }

        public void Remove()
        {
            // Releases the lock taken in Execute before signalling completion.
            Atlas.UnlockTemporary("cards");
            Complited();
        }

        void SetAllCardRotations(float angle)
        {
            for (int i = 0; i < this.cardsGUI.Length; i++)
            {
                this.cardsGUI[i].SetCardRotation(angle);
            }
        }
    }
}
