/*
 * Event payload for chest opening preprocessing; it keeps the cards list by reference, so handlers
 * and the code that raised the event share the same list instance.
 */
using UnityEngine;
using System.Collections.Generic;
using DB.Chest;

namespace DB.Events
{
    public class Chests_OpeningPreprocessing : Event
    {
        public readonly DB.Chest.Chest chest;
        public readonly List<DB.Cards.BonusCard> cards;

        public Chests_OpeningPreprocessing(DB.Chest.Chest chest, List<DB.Cards.BonusCard>cards)
        {
            this.chest = chest;
            this.cards = cards;
        }
    }
}
