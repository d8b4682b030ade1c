/*
 * Holds a min and max timing pair that Add sums component by component.
 */
namespace DB.Cars
{
	public struct TransmissionTiming
    {
        public float min;
        public float max;

        public void Add(TransmissionTiming add)
        {
            this.min += add.min;
            this.max += add.max;
        }
    }
}
