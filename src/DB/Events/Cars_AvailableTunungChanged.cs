/*
 * Event payload pairing a car with an upgrades value, stored as an unsigned 64-bit field.
 */
using DB.Cars;

namespace DB.Events
{
    public class Cars_AvailableTunungChanged : Event
    {
        public readonly DB.Cars.Car car;
        public readonly ulong upgrades;

        public Cars_AvailableTunungChanged(DB.Cars.Car car, ulong upgrades)
        {
            this.car = car;
            this.upgrades = upgrades;
        }
    }
}
