/*
 * Defines Huge_T3, a huge chest with the "huge" model. The constructor passes the seed to the base
 * Chest and sets reward bounds, but does not assign collection bounds, so those stay as the base
 * Chest leaves them. GetOpeningTime returns 43200 like the other huge chests, and GetResourcesList
 * adds a carbone entry to the Huge_T2 table.
 */
using System.Collections.Generic;

namespace DB.Chest
{
    public class Huge_T3 : Chest
    {
        public Huge_T3(int seed) : base(ChestType.huge, seed)
        {
            this.chestModel = "huge";
            this.content.goldMin = 30;
            this.content.goldMax = 45;
            this.content.silverMin = 20000;
            this.content.silverMax = 35000;
            // Gold, silver and resource bounds sit above Huge_T2's, while both nonzero booster
            // ranges match Huge_T2 exactly.
            this.content.resource_add_min = 125;
            this.content.resource_add_max = 185;
            this.content.resource_base_min = 130;
            this.content.resource_base_max = 235;
            // Normal boosters are again zero on both bounds.
            this.content.booster_normal_min = 0;
            this.content.booster_normal_max = 0;
            this.content.booster_special_min = 180;
            this.content.booster_special_max = 225;
            this.content.booster_legenadry_min = 85;
            this.content.booster_legenadry_max = 135;
        }

        public override int GetOpeningTime()
        {
            return 43200;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
            // Twelve entries; the list grows past its starting capacity of 10.
            return new List<ResourceWeightData>(10)
            {
                new ResourceWeightData(ResourceID.plastic, 2, 200, 100),
                new ResourceWeightData(ResourceID.chip, 2, 200, 100),
                new ResourceWeightData(ResourceID.lubricate, 2, 90, 35),
                new ResourceWeightData(ResourceID.rubber, 3, 90, 35),
                new ResourceWeightData(ResourceID.carbone, 4, 90, 45),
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
