/*
 * Accumulates heating parameters: widths and efficiencies are summed through Add, while preheat
 * only ever rises.
 */
namespace DB.Cars
{
    public struct HeatingParams
    {
        private float _preheat;

        public int baseWidth;
        public float efficiency;

        public HeatingParams(int width, float efficiency=1.0f)
        {
            this.baseWidth = width;
            this.efficiency = efficiency;
            _preheat = 0;
        }


        public float preheat
        {
            get
            {
                return _preheat;
            }
            // Lower values are ignored, so setting 5 and then 3 leaves preheat at 5.
            set
            {
                if (value > _preheat)
                    _preheat = value;
            }
        }

        public void Add(HeatingParams add)
        {
            // Add leaves preheat unchanged.
            this.baseWidth += add.baseWidth;
            this.efficiency += add.efficiency;
        }
    }
}
