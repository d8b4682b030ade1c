/*
 * Wraps a single BlowoffID in a struct with a one-argument constructor.
 */
using DB.Cars.Effects;

namespace DB.Cars
{
	public struct BlowoffParams
    {
        public BlowoffID id;

        public BlowoffParams(BlowoffID id)
        {
            this.id = id;
        }
    }
}
