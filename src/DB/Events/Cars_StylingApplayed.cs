/*
 * Event payload for a styling change: the car, the StylingSlots slot that changed, and the integer
 * variant chosen.
 */
using DB.Cars;

namespace DB.Events
{
    public class Cars_StylingApplayed : Event
    {
        public readonly DB.Cars.Car car;
        public readonly DB.Cars.StylingSlots slot;
        public readonly int variant;

        public Cars_StylingApplayed(DB.Cars.Car car, StylingSlots slot, int variant)
        {
            this.car = car;
            this.slot = slot;
            this.variant = variant;
        }
    }
}
