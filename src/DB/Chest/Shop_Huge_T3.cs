/*
 * Defines Shop_Huge_T3, a shop_huge chest with the "shop_huge" model. The constructor passes the
 * seed to the base Chest and sets reward bounds. The class overrides GetPrice but not
 * GetOpeningTime, so the opening time comes from the base Chest. GetResourcesList returns the
 * Shop_Huge_T2 table with a carbone entry inserted third.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Shop_Huge_T3 : Chest
    {
        public Shop_Huge_T3(int seed) : base(ChestType.shop_huge, seed)
        {
            this.chestModel = "shop_huge";
            // Gold and normal boosters stay at zero on both bounds, as in Shop_Huge_T2.
            this.content.goldMin = 0;
            this.content.goldMax = 0;
            this.content.silverMin = 39000;
            this.content.silverMax = 55000;
            // Silver, resource and collection bounds rise over Shop_Huge_T2, but the legendary
            // booster maximum falls from 155 to 135.
            this.content.resource_add_min = 160;
            this.content.resource_add_max = 210;
            this.content.resource_base_min = 410;
            this.content.resource_base_max = 600;
            this.content.booster_normal_min = 0;
            this.content.booster_normal_max = 0;
            this.content.booster_special_min = 180;
            this.content.booster_special_max = 225;
            this.content.booster_legenadry_min = 85;
            this.content.booster_legenadry_max = 135;
            this.content.collection_min = 140;
            this.content.collection_max = 270;
        }

        public override int GetPrice()
        {
            // The price is 1100, up from Shop_Huge_T2's 1000.
            return 1100;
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
