/*
 * Defines Small_T1, a small chest with the "small" model. The constructor passes the seed to the
 * base Chest and sets reward bounds. GetOpeningTime overrides the base duration, and
 * GetResourcesList returns the same six-entry, two-argument table as Medium_T1 and Huge_T1.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Small_T1 : Chest
    {
        public Small_T1(int seed) : base(ChestType.small, seed)
        {
            this.chestModel = "small";
            this.content.goldMin = 1;
            this.content.goldMax = 3;
            this.content.silverMin = 2500;
            this.content.silverMax = 5000;
            this.content.resource_add_min = 5;
            this.content.resource_add_max = 23;
            this.content.resource_base_min = 17;
            this.content.resource_base_max = 37;
            this.content.booster_normal_min = 10;
            this.content.booster_normal_max = 35;
            // Special and legendary boosters are zero on both bounds, so normal boosters have the
            // only nonzero booster range.
            this.content.booster_special_min = 0;
            this.content.booster_special_max = 0;
            this.content.booster_legenadry_min = 0;
            this.content.booster_legenadry_max = 0;
            this.content.collection_min = 8;
            this.content.collection_max = 16;
        }

        public override int GetOpeningTime()
        {
            // 3 * 3600 evaluates to 10800, a quarter of the huge chests' 43200.
            return 3 * 3600;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
            return new List<ResourceWeightData>(10)
            {
                new ResourceWeightData(ResourceID.plastic, 100),
                new ResourceWeightData(ResourceID.chip, 100),
                new ResourceWeightData(ResourceID.lubricate, 25),
                new ResourceWeightData(ResourceID.rubber, 25),
                new ResourceWeightData(ResourceID.bolt, 75),
                new ResourceWeightData(ResourceID.cogs, 75)
            };
        }
    }
}
