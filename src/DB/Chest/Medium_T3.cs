/*
 * Defines Medium_T3, a medium chest with the "medium" model. The constructor passes the seed to
 * the base Chest and sets reward bounds. GetOpeningTime returns the same 21600 as the other medium
 * chests, and GetResourcesList returns the Medium_T2 table with a four-argument carbone entry
 * added.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Medium_T3 : Chest
    {
        public Medium_T3(int seed) : base(ChestType.medium, seed)
        {
            this.chestModel = "medium";
            this.content.goldMin = 5;
            this.content.goldMax = 10;
            this.content.silverMin = 6000;
            this.content.silverMax = 10000;
            // The resource_add range of 30 to 45 is narrower than Medium_T2's 20 to 55. The three
            // booster ranges match Medium_T2's exactly.
            this.content.resource_add_min = 30;
            this.content.resource_add_max = 45;
            this.content.resource_base_min = 35;
            this.content.resource_base_max = 85;
            this.content.booster_normal_min = 45;
            this.content.booster_normal_max = 85;
            this.content.booster_special_min = 30;
            this.content.booster_special_max = 55;
            this.content.booster_legenadry_min = 15;
            this.content.booster_legenadry_max = 35;
            // Collection bounds of 25 to 65 keep Medium_T2's minimum but reach higher.
            this.content.collection_min = 25;
            this.content.collection_max = 65;
        }

        public override int GetOpeningTime()
        {
            return 21600;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
            // Twelve entries; the list grows beyond its starting capacity of 10.
            return new List<ResourceWeightData>(10)
            {
                new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
                new ResourceWeightData(ResourceID.chip, 2, 200, 100),
                new ResourceWeightData(ResourceID.lubricate, 2, 70, 25),
                new ResourceWeightData(ResourceID.rubber, 3, 70, 40),
                new ResourceWeightData(ResourceID.carbone, 4, 70, 40),
                new ResourceWeightData(ResourceID.valve, 50),
                new ResourceWeightData(ResourceID.bolt, 75),
                new ResourceWeightData(ResourceID.cogs, 50),
                new ResourceWeightData(ResourceID.clamp, 70),
                new ResourceWeightData(ResourceID.spring, 60),
                new ResourceWeightData(ResourceID.wire, 60),
                new ResourceWeightData(ResourceID.pipe, 1, 80, 25)
            };
        }
    }
}
