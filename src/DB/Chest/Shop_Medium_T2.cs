/*
 * Defines Shop_Medium_T2, a shop_medium chest with the "shop_medium" model. The constructor passes
 * the seed to the base Chest and sets reward bounds. The class overrides GetPrice rather than
 * GetOpeningTime, so the opening time comes from the base Chest. GetResourcesList returns the same
 * eleven-entry table as Shop_Huge_T2.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Shop_Medium_T2 : Chest
    {
        public Shop_Medium_T2(int seed) : base(ChestType.shop_medium, seed)
        {
            this.chestModel = "shop_medium";
            // Gold has both bounds at zero. Unlike the shop_huge chests, normal boosters get a
            // nonzero range of 45 to 85.
            this.content.goldMin = 0;
            this.content.goldMax = 0;
            this.content.silverMin = 9500;
            this.content.silverMax = 14500;
            this.content.resource_add_min = 50;
            this.content.resource_add_max = 90;
            // The resource_base bounds of 160 to 260 exceed those of every non-shop chest here.
            this.content.resource_base_min = 160;
            this.content.resource_base_max = 260;
            this.content.booster_normal_min = 45;
            this.content.booster_normal_max = 85;
            this.content.booster_special_min = 40;
            this.content.booster_special_max = 65;
            this.content.booster_legenadry_min = 15;
            this.content.booster_legenadry_max = 35;
            this.content.collection_min = 50;
            this.content.collection_max = 85;
        }

        public override int GetPrice()
        {
            // The price is 500, half of Shop_Huge_T2's 1000.
            return 500;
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
