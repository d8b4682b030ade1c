/*
 * Defines Huge_T1, a huge chest with the "huge" model. The constructor passes the seed to the base
 * Chest and sets minimum and maximum bounds for each reward, including collection. GetOpeningTime
 * replaces the base duration, and GetResourcesList returns a six-entry table that uses only the
 * two-argument entry form.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Huge_T1 : Chest
    {
        public Huge_T1(int seed) : base(ChestType.huge, seed)
        {
            this.chestModel = "huge";
            this.content.goldMin = 15;
            this.content.goldMax = 30;
            this.content.silverMin = 10000;
            this.content.silverMax = 20000;
            this.content.resource_add_min = 55;
            this.content.resource_add_max = 95;
            this.content.resource_base_min = 90;
            this.content.resource_base_max = 150;
            // Normal boosters have both bounds at zero, unlike the special and legendary ranges
            // below.
            this.content.booster_normal_min = 0;
            this.content.booster_normal_max = 0;
            this.content.booster_special_min = 90;
            this.content.booster_special_max = 125;
            this.content.booster_legenadry_min = 40;
            this.content.booster_legenadry_max = 65;
            this.content.collection_min = 60;
            this.content.collection_max = 85;
        }

        public override int GetOpeningTime()
        {
            // 43200 is 12 × 3600, in the same unit as the small chests' 3 * 3600.
            return 43200;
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
