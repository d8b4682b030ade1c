/*
 * Event payload for a bonus card that was opened, carrying the card and the CardSource it came
 * from.
 */
using UnityEngine;

namespace DB.Events
{
    public class BonusCard_Opened : Event
    {
        public readonly DB.Cards.BonusCard card;
        public readonly DB.Cards.CardSource source;
        

        public BonusCard_Opened(DB.Cards.BonusCard card,  DB.Cards.CardSource source)
        {
            this.card = card;
            this.source = source;
        }
    }
}
