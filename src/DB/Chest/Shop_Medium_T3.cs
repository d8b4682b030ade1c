/*
 * Defines Shop_Medium_T3, a shop_medium chest with the "shop_medium" model. The constructor passes
 * the seed to the base Chest and sets reward bounds. The class overrides GetPrice but not
 * GetOpeningTime, so the opening time comes from the base Chest. GetResourcesList returns the
 * Shop_Medium_T2 table with a carbone entry inserted third.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Shop_Medium_T3 : Chest
    {
        public Shop_Medium_T3(int seed) : base(ChestType.shop_medium, seed)
        {
            this.chestModel = "shop_medium";
            // Gold stays at zero on both bounds.
            this.content.goldMin = 0;
            this.content.goldMax = 0;
            this.content.silverMin = 10000;
            this.content.silverMax = 16500;
            // Every range rises or holds against Shop_Medium_T2. For example, normal boosters move
            // from 45 to 85 up to 65 to 105, and the special booster maximum moves from 65 to 85.
            this.content.resource_add_min = 70;
            this.content.resource_add_max = 110;
            this.content.resource_base_min = 190;
            this.content.resource_base_max = 280;
            this.content.booster_normal_min = 65;
            this.content.booster_normal_max = 105;
            this.content.booster_special_min = 40;
            this.content.booster_special_max = 85;
            this.content.booster_legenadry_min = 25;
            this.content.booster_legenadry_max = 45;
            this.content.collection_min = 60;
            this.content.collection_max = 95;
        }

        public override int GetPrice()
        {
            // The price is 550, which is 50 above Shop_Medium_T2's 500.
            return 550;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
            return new List<ResourceWeightData>(10)
            {
                new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
                new ResourceWeightData(ResourceID.chip, 2, 200, 100),
                new ResourceWeightData(ResourceID.carbone, 2, 70, 25),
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
