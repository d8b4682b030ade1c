/*
 * Defines Shop_Huge_T2, a shop_huge chest with the "shop_huge" model. The constructor passes the
 * seed to the base Chest and sets reward bounds. The class overrides GetPrice rather than
 * GetOpeningTime, so its opening time is whatever the base Chest gives. GetResourcesList returns
 * the same eleven-entry table as Medium_T2.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Shop_Huge_T2 : Chest
    {
        public Shop_Huge_T2(int seed) : base(ChestType.shop_huge, seed)
        {
            this.chestModel = "shop_huge";
            // Gold has both bounds at zero, as normal boosters do below. The silver and
            // resource_base ranges exceed those of every non-shop chest here.
            this.content.goldMin = 0;
            this.content.goldMax = 0;
            this.content.silverMin = 35000;
            this.content.silverMax = 50000;
            this.content.resource_add_min = 110;
            this.content.resource_add_max = 190;
            this.content.resource_base_min = 320;
            this.content.resource_base_max = 540;
            this.content.booster_normal_min = 0;
            this.content.booster_normal_max = 0;
            this.content.booster_special_min = 180;
            this.content.booster_special_max = 225;
            this.content.booster_legenadry_min = 85;
            this.content.booster_legenadry_max = 155;
            this.content.collection_min = 120;
            this.content.collection_max = 250;
        }

        public override int GetPrice()
        {
            // The price is 1000, below Shop_Huge_T3's 1100.
            return 1000;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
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
