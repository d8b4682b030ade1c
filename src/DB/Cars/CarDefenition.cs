/*
 * Builds car definitions in two ways. From saved JSON, every value is read back as stored. From an
 * instance template resource, the upgrade, styling, paint, wheel and aerography choices are drawn
 * at random from listed variants. The template path resolves slot entries against the styling
 * variants declared by the car prefab, so CarPrefab must hold the model given by prefabID. Both
 * paths produce three CarSettings slots.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DB.Progress;
using LanteTra.Common;
using LanteTra.DataProcess;
using LanteTra.Develop;

namespace DB.Cars
{
    public class CarDefenition
    {
        public int model;
        public string name;
        public CarStyling styling;
        public UInt64 upgradesState;
        public CarSettings[] settings;
        public float[] historyDrag402;

        public static CarDefenition Parce(String json)
        {
            Dictionary<string, object> root = Json.Parse(json) as Dictionary<string, object>;
            return Parce(root);
        }

        public static CarDefenition ParceInstanceDefinitionFromResource(String path, Race.RaceMember raceMember = null, int upgradeVariantForcing = -1)
        {
            TextAsset instanceDef = Resources.Load<TextAsset>(path);
            if (instanceDef == null)
            {
                // A missing resource is a hard error, not a null result.
                throw new Exception("Instance definition notExists " + path);
            }
            Dictionary<string, object> json = Json.Parse(instanceDef.text) as Dictionary<string, object>;
            CarDefenition definition = ParceInstanceDefinition(json, raceMember, upgradeVariantForcing);
            // After parsing, the dictionary is emptied and the text asset unloaded, because the
            // definition keeps only values read out of them.
            json.Clear();
            Resources.UnloadAsset(instanceDef);
            return definition;
        }

        private static CarDefenition ParceInstanceDefinition(Dictionary<string, object> json, Race.RaceMember raceMember = null, int upgradeVariantForcing = -1)
        {
            //=== PARCE SHARED
            CarDefenition definition = new CarDefenition();
            Dictionary<string, object> shared = json.GetJSON("shared", -1);

            definition.model = shared.GetInt("prefabID", 0);
            CarPrefab prefab = CarPrefab.GetPrefab(definition.model);

            //=== PARCE UPGRADES
            Dictionary<string, object> upgrades = json.GetJSON("upgrades", -1);
            List<object> upgradesVariants = upgrades.GetArray("variants", 10);

            // With no forced index a random variant is used; otherwise the forced index picks the
            // variant from the list.
            Dictionary<string, object> upgradeVariant = upgradeVariantForcing == -1 ? upgradesVariants.GetRandom() as Dictionary<string, object> : upgradesVariants.GetJSON(upgradeVariantForcing, null);
            UInt64 upgradesState = upgradeVariant.GetInt64("upInstall", 0ul);
            definition.upgradesState = upgradesState;

            // The variant's skill value is written to the race member only when one is passed.
            if (raceMember != null)
            {
                raceMember.botSkill = upgradeVariant.GetFloat("skill", 0f);
            }

            //=== PARCE STYLES
            Dictionary<string, object> styling = json.GetJSON("styling", -1);
            if (styling == null)
            {
                styling = new Dictionary<string, object>(10);
            }
            List<object> stylingVariants = styling.GetArray("variants", 10);

            // With no styling variants, slots are read from an empty dictionary.
            Dictionary<string, object> stylingVariant = stylingVariants.Count > 0 ? stylingVariants.GetRandom() as Dictionary<string, object> : new Dictionary<string, object>(5);
            List<object> definedEntry = stylingVariant.GetArray("slots", 10);

            definition.styling = new CarStyling();
            // Each slot value is an index into the prefab's declared variants for that slot and is
            // stored as that variant's variantId. For example, entry 2 stores
            // prefab.stylingVariant[i][2].variantId. A negative or too-large index, or a slot with
            // no declarations, stores 0.
            for (int i = 0; i < definedEntry.Count; i++)
            {
                StylingVariantDescription[] declDesc = prefab.stylingVariant[i];
                int entry = definedEntry.GetInt(i, 0);
                if (declDesc == null || entry < 0 || entry >= declDesc.Length)
                {
                    definition.styling.currentStyling[i] = 0;
                }
                else
                {
                    definition.styling.currentStyling[i] = declDesc[entry].variantId;
                }
            }

            List<object> definedWheels = styling.GetArray("wheels", -1);
            List<object> definedPaintBodies = styling.GetArray("paintBody", 5);
            List<object> definedPaintWheels = styling.GetArray("paintWheels", 5);

            List<object> definedAero = styling.GetArray("aero", 10);

            // Body paint is picked at random from the listed IDs and defaults to 1 when none are
            // listed.
            if (definedPaintBodies.Count != 0)
            {
                definition.styling.paintBody = definedPaintBodies.GetInt(definedPaintBodies.GetRandomIndex(), 0);
            }
            else
            {
                definition.styling.paintBody = 1;
            }

            if (definedPaintWheels.Count != 0)
            {
                // Both wheel paint fields get the same random ID.
                int paintID = definedPaintWheels.GetInt(definedPaintWheels.GetRandomIndex(), 0);
                definition.styling.paintWheels = paintID;
                definition.styling.paintWheels2 = paintID;
            }
            else
            {
                definition.styling.paintWheels = 1;
                definition.styling.paintWheels2 = 1;
            }

            // A missing wheels list quietly sets both wheel models to 1. An empty list does the
            // same but also reports a warning.
            if (definedWheels == null)
            {
                definition.styling.wheelModel = 1;
                definition.styling.wheelModel2 = 1;
            }
            else
            {
                if (definedWheels.Count == 0)
                {
                    definition.styling.wheelModel = 1;
                    definition.styling.wheelModel2 = 1;
                    DevTools.Report("Car instance haven't wheel definition", "Model " + definition.model, ReportLevel.warning);
                }
                else
                {
                    int wheelsIndex = definedWheels.GetRandomIndex();
                    // Each wheels entry packs two models: bits 8 to 15 give wheelModel and bits 0
                    // to 7 give wheelModel2. So 515 (0x0203) yields 2 and 3, and the fallback (1
                    // << 8) | 1 = 257 yields 1 and 1.
                    int wheels = definedWheels.GetInt(wheelsIndex, ((1 << 8) | 1));
                    definition.styling.wheelModel = (wheels >> 8) & 0xFF;
                    definition.styling.wheelModel2 = (wheels >> 0) & 0xFF;
                }
            }

            // Aerography is a weighted roll. An integer from 0 to 99 is reduced by each entry's
            // chance in order, and the first entry that brings it to zero or below wins. With a
            // roll of 30 and chances 20 then 15, 30-20=10 stays positive and 10-15=-5 picks the
            // second entry. If the chances never cover the roll, aerographyID stays -1.
            int dice6 = UnityEngine.Random.Range(0, 100);
            definition.styling.aerographyID = -1;
            for (int i = 0; i < definedAero.Count; i++)
            {
                Dictionary<string, object> aeroDef = definedAero.GetJSON(i, null);
                int chance = aeroDef.GetInt("chance", 0);

                dice6 -= chance;

                if (dice6 <= 0)
                {
                    definition.styling.aerographyID = aeroDef.GetInt("id", 0);
                    break;
                }
            }

            // Template cars get three default settings slots; nothing is read from the resource
            // for them.
            definition.settings = new CarSettings[3];
            for (int i = 0; i < 3; i++)
            {
                definition.settings[i] = new CarSettings();
            }
            return definition;
        }

        public static CarDefenition Parce(Dictionary<string, object> json)
        {
            CarDefenition definition = new CarDefenition();
            definition.model = json.GetInt("model", 0);

            definition.name = GameProgress.UnescapeString(json.GetString("name", "???"));
            Dictionary<string, object> styling = json.GetJSON("styling", -1);
            definition.styling = CarStyling.Parse(styling);
            UInt64 upgrades = json.GetInt64("upgrades", 0ul);
            definition.upgradesState = upgrades;

            List<object> settings = json.GetArray("settings", 5);
            definition.settings = new CarSettings[3];

            // Drag history is created only when both stats and a drag array exist; otherwise
            // historyDrag402 stays null. When created it has six entries, and positions missing
            // from the array read as -1.
            Dictionary<string, object> stats = json.GetJSON("stats", -1);
            if (stats != null)
            {
                List<object> drag = stats.GetArray("drag", 10);
                if (drag != null)
                {
                    definition.historyDrag402 = new float[6];
                    for (int i = 0; i < 6; i++)
                    {
                        definition.historyDrag402[i] = drag.GetFloat(i, -1);
                    }
                }
            }

            // Three settings slots are always built, each parsed from the matching position of the
            // settings array.
            for (int i = 0; i < 3; i++)
            {
                Dictionary<string, object> settingsJSON = settings.GetJSON(i, "{}");
                definition.settings[i] = new CarSettings();
                definition.settings[i].ParceJSON(settingsJSON);
            }

            return definition;
        }
    }
}
