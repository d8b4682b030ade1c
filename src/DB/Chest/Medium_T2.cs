/*
 * Defines Medium_T2, a medium chest with the "medium" model. The constructor passes the seed to
 * the base Chest and fills content with reward bounds. GetOpeningTime keeps Medium_T1's 21600, and
 * GetResourcesList returns the same eleven-entry table as Shop_Medium_T2 and Shop_Huge_T2.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Medium_T2 : Chest
    {
        public Medium_T2(int seed) : base(ChestType.medium, seed)
        {
            this.chestModel = "medium";
            this.content.goldMin = 4;
            this.content.goldMax = 9;
            this.content.silverMin = 5000;
            this.content.silverMax = 9000;
            // The resource_base range of 35 to 75 starts below Medium_T1's 45 to 75, even though
            // most other bounds rise.
            this.content.resource_add_min = 20;
            this.content.resource_add_max = 55;
            this.content.resource_base_min = 35;
            this.content.resource_base_max = 75;
            this.content.booster_normal_min = 45;
            this.content.booster_normal_max = 85;
            this.content.booster_special_min = 30;
            this.content.booster_special_max = 55;
            this.content.booster_legenadry_min = 15;
            this.content.booster_legenadry_max = 35;
            this.content.collection_min = 25;
            this.content.collection_max = 45;
        }

        public override int GetOpeningTime()
        {
            return 21600;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
            // The list starts at capacity 10 and grows to eleven entries. Five entries use the
            // four-argument form and six use the two-argument form.
            return new List<ResourceWeightData>(10)
            {
                new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
                new ResourceWeightData(ResourceID.chip, 2, 200, 100),
                new ResourceWeightData(ResourceID.lubricate, 2, 70, 25),
                new ResourceWeightData(ResourceID.rubber, 3, 70, 40),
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
