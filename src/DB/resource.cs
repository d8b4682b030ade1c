/*
 * Holds the static catalogue of game resources, each with a stock count, an unlocked flag, a
 * price, an unlock condition and an optional recipe of other resources. Load must run first: it
 * allocates the static tables, registers every resource at the index of its ResourceID, then
 * applies the saved counts and unlock bits from the parsed save data. Save writes the same data
 * back in the shape Load reads. The static checks and craftCount walk recipes recursively through
 * GetResource, so a missing resource can be covered by crafting it from materials. AddCount and
 * Decrement change counts, raise a change event and force a save.
 */
using DB.Progress;
using LanteTra.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace DB
{
    public class Resource
    {
        /// <summary>
        /// Indexed by (int)ResourceID with maxIndex + 1 slots; a slot stays null when no resource
        /// is registered for that index.
        /// </summary>
        private static Resource[] resourceList;
        /// <summary>
        /// Bitset of unlocked flags, one bit per resource index: bit i % 8 of byte i / 8. With
        /// maxIndex 58 this is 58 / 8 + 1 = 8 bytes.
        /// </summary>
        private static byte[] openedState;
        public const int         maxIndex = 58;
        /// <summary>
        /// Scratch pool of available counts that CheckResourcesWithCraft refills and
        /// CheckResourceWithCraft draws down, so needs checked later in one call see what earlier
        /// ones used.
        /// </summary>
        private static int[] baseResourceNeed;

        public readonly ResourceID id;
        private int _count;
        /// <summary>
        /// Unlock flag for crafting; it is read by CheckResourceWithCraft and craftCount and stored
        /// as a bit in openedState.
        /// </summary>
        private bool _opened;
        public readonly int price;
        /// <summary>
        /// The recipe: which resources, and how many of each, make one unit. The crafting checks
        /// treat null as a resource that cannot be crafted.
        /// </summary>
        public readonly ResourceNeed[] materials;
        public readonly ResourceOpenCondition condition;

        /// <summary>
        /// Used for mined resources: price 0 and no unlock condition.
        /// </summary>
        public Resource(ResourceID id) : this(id, 0, null) { }

        public Resource(ResourceID id, int price, ResourceOpenCondition condition, params ResourceNeed[] materials)
        {
            this.id = id;
            this.materials = materials;
            this.price = price;
            this.condition = condition;
        }

        /// <summary>
        /// Leaves condition at its default because no unlock condition is given.
        /// </summary>
        public Resource(ResourceID id, int price, params ResourceNeed[] materials)
        {
            this.id = id;
            this.materials = materials;
            this.price = price;
        }

        /// <summary>
        /// Resets all static state, so calling it again discards earlier registrations and counts.
        /// </summary>
        public static void Load(Dictionary<string, object> root)
        {
            // The result is not read below.
            Array resources = Enum.GetValues(typeof(ResourceID));
            resourceList = new Resource[maxIndex + 1];
            openedState = new byte[(maxIndex / 8) + 1];
            baseResourceNeed = new int[maxIndex + 1];
            
            // базовые - т.е из шахты
            RegisterResource(ResourceID.metall);  //40
            RegisterResource(ResourceID.chip);  //41
            RegisterResource(ResourceID.aluminium);  //6
            RegisterResource(ResourceID.rubber);  //30
            RegisterResource(ResourceID.carbone);  //4
            RegisterResource(ResourceID.plastic); //5
            RegisterResource(ResourceID.lubricate); //17

            // крафт
            RegisterResource(ResourceID.bolt, 1500, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 1));
            RegisterResource(ResourceID.clamp, 1522, new ResourceOpenCondition(OpenEvent.randomRace, 1), new ResourceNeed(ResourceID.bolt, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.pipe, 3000, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.aluminium, 2));
            RegisterResource(ResourceID.cogs, 2550, new ResourceOpenCondition(OpenEvent.bossRace, 1), new ResourceNeed(ResourceID.metall, 3));
            RegisterResource(ResourceID.wire, 1700, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.spring, 1800, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.sheave, 2500, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.gasket, 2300, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.rubber, 2), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.belt, 1900, new ResourceOpenCondition(OpenEvent.bossRace, 1), new ResourceNeed(ResourceID.rubber, 2), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.oilSeal, 950, new ResourceNeed(ResourceID.rubber, 2), new ResourceNeed(ResourceID.lubricate, 1), new ResourceNeed(ResourceID.spring, 1));
            RegisterResource(ResourceID.niple, 1100, new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.spring, 13));
            RegisterResource(ResourceID.filter, 1250, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.plastic, 2));
            RegisterResource(ResourceID.shaft, 900, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 1));
            RegisterResource(ResourceID.linkRod, 9514, new ResourceOpenCondition(OpenEvent.bossRace, 1), new ResourceNeed(ResourceID.metall, 3));
            RegisterResource(ResourceID.rings, 1800, new ResourceOpenCondition(OpenEvent.bossRace, 2), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.lever, 1800, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.liner, 2000, new ResourceNeed(ResourceID.metall, 1));
            RegisterResource(ResourceID.springRetainer, 1500, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.valveHandler, 2300, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.butterflyValve, 1900, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.spacer, 2700, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.connector, 900, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.fuse, 1500, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.plastic, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.switcher, 2400, new ResourceNeed(ResourceID.plastic, 1), new ResourceNeed(ResourceID.connector, 1));
            RegisterResource(ResourceID.bearing, 3100, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.plastic, 1), new ResourceNeed(ResourceID.lubricate, 1));
            RegisterResource(ResourceID.valve, 1600, new ResourceOpenCondition(OpenEvent.randomRace, 2), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.tank, 2300, new ResourceOpenCondition(OpenEvent.randomRace, 1), new ResourceNeed(ResourceID.valveHandler, 1), new ResourceNeed(ResourceID.aluminium, 2));
            RegisterResource(ResourceID.relay, 2200, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.chip, 1), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.impeller, 2500, new ResourceOpenCondition(OpenEvent.randomRace, 1), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.shaft, 1));
            RegisterResource(ResourceID.processor, 3000, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.chip, 2), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.plastic, 2));
            RegisterResource(ResourceID.westgate, 3500, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.butterflyValve, 1));
            RegisterResource(ResourceID.candle, 3500, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.nozzle, 3500, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.solenoid, 1), new ResourceNeed(ResourceID.connector, 1));
            RegisterResource(ResourceID.solenoid, 3000, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.wire, 1));
            RegisterResource(ResourceID.airDampher, 8000, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.aluminium, 3), new ResourceNeed(ResourceID.duster, 1), new ResourceNeed(ResourceID.valve, 1));
            RegisterResource(ResourceID.widthbandLambda, 8000, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.wire, 1), new ResourceNeed(ResourceID.chip, 2));

            RegisterResource(ResourceID.tube, 1750, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.metall, 3));
            RegisterResource(ResourceID.duster, 1500, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.rubber, 2));

            RegisterResource(ResourceID.piston, 5500, new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.liner, 1), new ResourceNeed(ResourceID.rings, 1));
            RegisterResource(ResourceID.silentblock, 4500, new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.rubber, 1));
            RegisterResource(ResourceID.vBand, 3500, new ResourceNeed(ResourceID.clamp, 1), new ResourceNeed(ResourceID.aluminium, 2));
            RegisterResource(ResourceID.pressureSensor, 5500, new ResourceNeed(ResourceID.chip, 3), new ResourceNeed(ResourceID.plastic, 2), new ResourceNeed(ResourceID.wire, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.tempSensor, 8500, new ResourceNeed(ResourceID.chip, 3), new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.wire, 2));

            RegisterResource(ResourceID.tripoid, 8500, new ResourceNeed(ResourceID.bearing, 3), new ResourceNeed(ResourceID.lubricate, 2), new ResourceNeed(ResourceID.metall, 4));
            RegisterResource(ResourceID.gearwheel, 6500, new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.hightPressurePomp, 12000, new ResourceNeed(ResourceID.impeller, 1), new ResourceNeed(ResourceID.wire, 2), new ResourceNeed(ResourceID.aluminium, 2));


            
            RegisterResource(ResourceID.electrode, 99999, new ResourceNeed(ResourceID.metall, 99));
            RegisterResource(ResourceID.scheme, 99999, new ResourceNeed(ResourceID.metall, 99));
            RegisterResource(ResourceID.CVjoints, 99999, new ResourceNeed(ResourceID.metall, 99));
            RegisterResource(ResourceID.stabilizerBar, 99999, new ResourceNeed(ResourceID.metall, 99));
            

            // Counts are read by position, so element i belongs to the resource whose ResourceID
            // is i.
            List<object> countList = root.GetArray("amount", 1);

            string opened = root.GetString("opened");
            // Without an "opened" entry openedState stays all clear, so every resource starts
            // locked.
            if (opened != null)
            {
                byte[] openedArr = Convert.FromBase64String(opened);
                int len = openedArr.Length;

                // Extra bytes beyond the bitset size are ignored and missing bytes leave their
                // bits clear.
                for (int i = 0; i < len && i < openedState.Length; i++)
                {
                    openedState[i] = openedArr[i];
                }
            }

            // Runs only over as many entries as the saved array has; resources past its end keep
            // count 0 and stay locked.
            for (int i = 0; i < countList.Count; i++)
            {
                Resource resource = resourceList[i];
                if (resource == null)
                    continue;

                resource._count = countList.GetInt(i);

                // Example: index 10 gives byte 1, bit 2, so the mask is 4.
                int byteIndex = (i / 8);
                int bite = (i % 8);

                resource._opened = (openedState[byteIndex] & (1 << bite)) != 0;
            }
        }

        /// <summary>
        /// Each overload overwrites the slot for id, so registering an id twice keeps the last one.
        /// </summary>
        private static void RegisterResource(ResourceID id)
        {
            resourceList[(int)id] = new Resource(id);
        }

        private static void RegisterResource(ResourceID id, int price, ResourceOpenCondition condition, params ResourceNeed[] materials)
        {
            resourceList[(int)id] = new Resource(id, price, condition, materials);
        }

        [Obsolete("Надо заполнить")]
        private static void RegisterResource(ResourceID id, int price, params ResourceNeed[] materials)
        {
            resourceList[(int)id] = new Resource(id, price, materials);
        }

        /// <summary>
        /// Returns null for an index with no registered resource; the callers below dereference the
        /// result without checking.
        /// </summary>
        public static Resource GetResource(ResourceID resource)
        {
            return resourceList[(int)resource];
        }

        /// <summary>
        /// Only resources with a recipe are unlocked; a mined resource is left as it is.
        /// </summary>
        public static void OpenResource(ResourceID resource)
        {
            Resource res = resourceList[(int)resource];
            if (res._opened == false && res.materials != null)
            {
                res._opened = true;
            }
        }



        /// <summary>
        /// Checks whether up to four needs can be met together from stock plus crafting from
        /// unlocked recipes. A need whose resource is undefined is skipped. The pool is refilled
        /// from current counts first and then drawn down in order, so the four needs compete for
        /// the same stock. Nothing is changed except the scratch pool.
        /// </summary>
        public static bool CheckResourcesWithCraft(ResourceNeed needs1, ResourceNeed needs2, ResourceNeed needs3, ResourceNeed needs4)
        {
            // Empty slots count as 0 available.
            for (int i = 0; i < resourceList.Length; i++)
                baseResourceNeed[i] = resourceList[i] != null ? resourceList[i].count : 0;

            baseResourceNeed[40] = GetResource(ResourceID.metall).count;
            baseResourceNeed[6] = GetResource(ResourceID.aluminium).count;
            baseResourceNeed[5] = GetResource(ResourceID.plastic).count;
            baseResourceNeed[17] = GetResource(ResourceID.lubricate).count;
            baseResourceNeed[30] = GetResource(ResourceID.rubber).count;
            baseResourceNeed[41] = GetResource(ResourceID.chip).count;
            baseResourceNeed[4] = GetResource(ResourceID.carbone).count;

            // Stops at the first need that fails, and the pool keeps whatever was drawn before
            // that point.
            if (needs1.resource != ResourceID.undefined && !CheckResourceWithCraft(needs1.resource, needs1.count)) return false;
            if (needs2.resource != ResourceID.undefined && !CheckResourceWithCraft(needs2.resource, needs2.count)) return false;
            if (needs3.resource != ResourceID.undefined && !CheckResourceWithCraft(needs3.resource, needs3.count)) return false;
            if (needs4.resource != ResourceID.undefined && !CheckResourceWithCraft(needs4.resource, needs4.count)) return false;

            return true;
        }

        /// <summary>
        /// Takes count units from the pool; any shortfall has to be crafted. Example: 3 bolts are
        /// needed and 1 is in stock, so crafted = 2 and the bolt pool becomes 0. The bolt recipe
        /// needs 1 metall each, so 2 metall are taken; with 5 in the pool, crafted = -3 and 3 are
        /// left.
        /// </summary>
        private static bool CheckResourceWithCraft(ResourceID needId, int count)
        {
            Resource need = GetResource(needId);
            int baseIndex = (int)need.id;
            int crafted = count - baseResourceNeed[baseIndex];
            // When the stock covers the need, the pool keeps the remainder; when it does not, the
            // pool is emptied and the shortfall goes on to crafting.
            baseResourceNeed[baseIndex] = crafted > 0 ? 0 : -crafted;
            
            if (crafted > 0)
            {
                // A shortfall can be crafted only from an unlocked recipe.
                if (need._opened == false)
                    return false;

                // metall, aluminium, plastic, lubricate, rubber, chip, carbone
                if (need.materials == null)
                {
                    // The pool was set to 0 just above, so any shortfall in a resource without a
                    // recipe makes it negative and the check fails.
                    baseResourceNeed[baseIndex] -= crafted;

                    if (baseResourceNeed[baseIndex] < 0)
                        return false;
                }
                else
                {
                    foreach (ResourceNeed subNeed in need.materials)
                    {
                        // Material needs are scaled by the number of units to craft and checked
                        // recursively against the same pool, which can lead to further crafting.
                        if (!CheckResourceWithCraft(subNeed.resource, subNeed.count * crafted))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares against stock only, without crafting; an undefined resource always passes.
        /// </summary>
        public static bool CheckResource(ResourceNeed info)
        {
            if (info.resource != ResourceID.undefined)
            {
                Resource res = resourceList[(int)info.resource];

                if (info.count > res._count)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Subtracts without checking stock, so callers are expected to run CheckResource first;
        /// the event gets the negative delta and the source unknown.
        /// </summary>
        public static void Decrement(ResourceNeed info)
        {
            if (info.resource != ResourceID.undefined)
            {
                Resource res = resourceList[(int)info.resource];
                res._count -= info.count;
                DB.Events.Manager.Resource_CountChanging(info.resource, -info.count, ResourceSource.unknown);

                GameProgress.ForseSave();
            }
        }

        /// <summary>
        /// Writes {"amount":[...],"opened":"&lt;base64&gt;"}, the shape Load reads. The bitset is
        /// rebuilt from each _opened flag, so it is cleared first to drop bits of resources that
        /// are no longer unlocked.
        /// </summary>
        public static void Save(StringBuilder stream)
        {
            for (int n = 0; n < openedState.Length;n++)
            {
                openedState[n] = 0;
            }

            stream.Append('{');
            stream.Append("\"amount\":[");

            // Every index is written, with 0 and a clear bit for empty slots, so the array
            // position always matches the ResourceID on reload.
            for (int i = 0; i < resourceList.Length; i++)
            {
                if (i != 0)
                    stream.Append(',');

                Resource res = resourceList[i];

                if (res != null)
                {
                    stream.Append(res.count);

                    int byteIndex = (i / 8);
                    int bite = (i % 8);
                    if (res._opened)
                    {
                        openedState[byteIndex] |= (byte)(1 << bite);
                    }                    
                }
                else
                {
                    stream.Append('0');
                }
            }

            stream.Append(']');
            stream.Append(",\"opened\":\"").Append(Convert.ToBase64String(openedState)).Append('"');
            stream.Append('}');
        }

        public int count
        {
            get { return _count; }
        }

        /// <summary>
        /// Number of units available if every unlocked recipe were crafted all the way down, plus
        /// the stock on hand. Each material contributes its own craftCount divided by the amount
        /// one unit needs, and the smallest result wins, capped at 99. A locked or mined resource
        /// adds nothing beyond its stock. Example: a bolt needs 1 metall and 5 metall are in stock,
        /// so 5 bolts can be crafted, added to the bolts already held.
        /// </summary>
        public int craftCount
        {
            get
            {
                int minCount = 99;

                if (materials == null || _opened == false)
                {
                    minCount = 0;
                }
                else
                {
                    for (int i = 0; i < materials.Length; i++)
                    {
                        ResourceNeed need = materials[i];
                        int needCount = GetResource(need.resource).craftCount;
                        // Integer division drops the remainder: 5 available of a material needed 2
                        // at a time gives 2 units.
                        int itemCount = needCount / need.count;
                        if (itemCount < minCount)
                            minCount = itemCount;
                    }
                }
                

                return minCount + _count;
            }
        }

        public bool opened
        {
            get { return _opened; }
        }

        /// <summary>
        /// Adding stock of a resource that has a recipe also unlocks it.
        /// </summary>
        public void AddCount(int count, ResourceSource source)
        {
            _count += count;

            if (_opened == false && materials != null)
            {
                _opened = true;
            }

            DB.Events.Manager.Resource_CountChanging(id, count, source);

            // Saves immediately after each change.
            GameProgress.ForseSave();
        }
    }
}
