/*
 * Event payload for a wheel change, carrying the car plus integer model and axis values.
 */
using DB.Cars;

namespace DB.Events
{
    public class Cars_WheelApplayed : Event
    {
        public readonly DB.Cars.Car car;
        public readonly int model;
        public readonly int axis;

        public Cars_WheelApplayed(DB.Cars.Car car, int model, int axis)
        {
            this.car = car;
            this.model = model;
            this.axis = axis;
        }
    }
}
