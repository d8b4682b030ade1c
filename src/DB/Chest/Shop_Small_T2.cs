/*
 * Defines Shop_Small_T2, a shop_small chest with the "shop_small" model. The constructor passes
 * the seed to the base Chest and sets reward bounds. The class overrides GetPrice rather than
 * GetOpeningTime, so the opening time comes from the base Chest. GetResourcesList returns the same
 * table as Small_T2, whose chip entry uses 250 where Medium_T2 uses 200.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Shop_Small_T2 : Chest
    {
        public Shop_Small_T2(int seed) : base(ChestType.shop_small, seed)
        {
            this.chestModel = "shop_small";
            // Gold and legendary boosters have zero on both bounds.
            this.content.goldMin = 0;
            this.content.goldMax = 0;
            this.content.silverMin = 8000;
            this.content.silverMax = 13000;
            this.content.resource_add_min = 5;
            this.content.resource_add_max = 22;
            this.content.resource_base_min = 55;
            this.content.resource_base_max = 75;
            // The normal and special booster ranges match Small_T2 exactly.
            this.content.booster_normal_min = 35;
            this.content.booster_normal_max = 55;
            this.content.booster_special_min = 18;
            this.content.booster_special_max = 25;
            this.content.booster_legenadry_min = 0;
            this.content.booster_legenadry_max = 0;
            this.content.collection_min = 20;
            this.content.collection_max = 45;
        }

        public override int GetPrice()
        {
            // The price is 200, the lowest of the shop chests here.
            return 200;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
            return new List<ResourceWeightData>(10)
            {
                new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
                new ResourceWeightData(ResourceID.chip, 2, 250, 100),
                new ResourceWeightData(ResourceID.lubricate, 2, 70, 35),
                new ResourceWeightData(ResourceID.rubber, 3, 70, 35),
                new ResourceWeightData(ResourceID.valve, 40),
                new ResourceWeightData(ResourceID.bolt, 65),
                new ResourceWeightData(ResourceID.cogs, 50),
                new ResourceWeightData(ResourceID.clamp, 35),
                new ResourceWeightData(ResourceID.spring, 40),
                new ResourceWeightData(ResourceID.wire, 50),
                new ResourceWeightData(ResourceID.pipe, 1, 80, 25)
            };
        }
    }
}
