/*
 * Event payload pairing a car with the Paint applied to it.
 */
using DB.Cars;

namespace DB.Events
{
    public class Cars_PaintApplayed : Event
    {
        public readonly DB.Cars.Car car;
        public readonly DB.Cars.Paint paint;

        public Cars_PaintApplayed(DB.Cars.Car car, Paint paint)
        {
            this.car = car;
            this.paint = paint;
        }
    }
}
