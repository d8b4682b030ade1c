/*
 * Loads car model definitions from JSON text assets into a static table keyed by model id, and
 * answers per-car questions about physics, engine torque, effects, styling and upgrades. Init
 * reads every asset once through ParceJSON, which fills a list of conditional variants for each
 * physical property, and GetPrefab then hands out the stored prefab. Getters that take a Car,
 * apart from GetEngineCurve, first store it in the static Condition.varCurrentCar and only then
 * call Check on variant conditions, so that assignment must come before any Check. Depending on
 * the property, a getter returns the last matching variant, sums every matching variant, or adds
 * matching variants onto the first entry.
 */
using DB.Conditions;
using LanteTra.Common;
using LanteTra.DataProcess;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace DB
{
    namespace Cars
    {
        /// <summary>
        /// One instance per car model, holding parsed defaults and conditional variant lists.
        /// Instances are only built by ParceJSON through the private constructor, and Init shares
        /// them through the static table.
        /// </summary>
        public class CarPrefab
        {

            #region initialisation

            /// <summary>
            /// Stays null until Init runs. After that it maps a model id to its parsed prefab, and
            /// GetPrefab reads from it.
            /// </summary>
            static Dictionary<int, CarPrefab> prefabs;

            string _assetPath;

            /// <summary>
            /// Taken from the "id" field of the "shared" section, defaulting to 0. It is also the
            /// key under which Init stores the prefab.
            /// </summary>
            public readonly int model;
            public readonly CarClass carClass;

            /// <summary>
            /// Prices come from "costSilver" and "costGold" and default to 0 when those keys are
            /// absent.
            /// </summary>
            public int priceSilver;
            public int priceGold;
            /// <summary>
            /// Built from "baseTimeL" and "baseTimeH", which default to 16 and 16.5 when missing.
            /// </summary>
            public Range baseDrag402Time;

            public string assetPath { get { return _assetPath; } }

            /// <summary>
            /// Private, so every prefab comes from ParceJSON, which sets the remaining fields right
            /// after construction.
            /// </summary>
            private CarPrefab(int classId, CarClass carClass){
                this.model = classId;
                this.carClass = carClass;
            }

            /// <summary>
            /// Copies only the model id into a new definition. Every other member of the definition
            /// keeps its default value.
            /// </summary>
            public CarDefenition GetRandomized()
            {
                return new CarDefenition()
                {
                    model = model
                };
            }

            /// <summary>
            /// Fills the static table from every text asset under the Resources folder
            /// "carPrefabs". Call it before GetPrefab.
            /// </summary>
            public static void Init()
            {
                // Makes repeated calls cheap: once the table exists, later calls return without
                // reloading any assets.
                if (prefabs != null) {
                    return;
                }

                // 60 is only the starting capacity. The dictionary grows if more assets are found.
                prefabs = new Dictionary<int, CarPrefab>(60);

                var prefabFiles = Resources.LoadAll<TextAsset>("carPrefabs");

                for (int i = 0; i < prefabFiles.Length; i++)
                {
                    CarPrefab p = ParceJSON(prefabFiles[i].text);
         
                    // Uses the indexer instead of Add, so two assets with the same model id do not
                    // throw; the one processed later replaces the earlier one.
                    prefabs[p.model] = p;
                }
                
            }

            /// <summary>
            /// Needs Init to have run, because prefabs is null before that. An id that is not in
            /// the table throws an exception that includes the requested model number.
            /// </summary>
            public static CarPrefab GetPrefab(int model){
                
                if (!prefabs.ContainsKey(model)) {
                    throw new Exception("Unknown Car Prefab class: " + model);
                }

                return prefabs[model];
            }

            #region parsing
            /// <summary>
            /// Parses the raw text and passes the result to the dictionary overload. The "as" cast
            /// yields null when the top-level JSON value is not an object.
            /// </summary>
            static public CarPrefab ParceJSON(string JSON){

                Dictionary<string, object> root = Json.Parse(JSON) as Dictionary<string, object>;

                return  ParceJSON(root);
            }

            /// <summary>
            /// Reads the sections "shared", "physic", "engine", "effects", "styling" and "upgrades"
            /// in that order. It throws when any of "gbx", "drvType", "drvR", "bodyM", "bodyMC" or
            /// "animTorq" is empty, when any of "cptCam", "cptHand", "pltShrd" or "prtCldr" is
            /// missing, or when a styling slot name is unknown. Since the model id is read first,
            /// it can appear in those messages.
            /// </summary>
            static public CarPrefab ParceJSON(Dictionary<string, object> root)
            {
                var shared = root.GetJSON("shared");

                var prefab = new CarPrefab(
                    shared.GetInt("id", 0), // classId
                    (CarClass)shared.GetInt("class", 0) // Distric or Outland
                );

                // Defaults to null when the key is absent. The assetPath property returns this
                // value unchanged.
                prefab._assetPath = shared.GetString("assetPath", null);

                prefab.priceSilver = shared.GetInt("costSilver", 0);
                prefab.priceGold = shared.GetInt("costGold", 0);

                prefab.baseDrag402Time = new Range(shared.GetFloat("baseTimeL", 16), shared.GetFloat("baseTimeH", 16.5f));

                var physic = root.GetJSON("physic");

                // Пятна контакта 
                var axis = physic.GetJSON("axis");

                // Задняя ось
                var _backAxis = axis.GetArray("back");

                // Each back axis entry supplies a width and a base point built from "x" and "y".
                // Only entry 0 is ever read, through backAxis.
                prefab.backAxisList = new List<AxesVariant>(_backAxis.Count);
                for (int i = 0; i < _backAxis.Count; i++)
                {
                    var x = _backAxis[i] as Dictionary<string, object>;
                    var variant = new AxesVariant();

                    variant.param.width = x.GetFloat("width");
                    variant.param.basePoint = new Vector2(
                        x.GetFloat("x"),
                        x.GetFloat("y")
                        );

                    prefab.backAxisList.Add(variant);
                }

                // передняя ось
                var _forwardAxis = axis.GetArray("forward");

                // Mirrors the back axis loop key for key, so change the two loops together.
                prefab.forwardAxisList = new List<AxesVariant>(_forwardAxis.Count);
                for (int i = 0; i < _forwardAxis.Count; i++)
                {
                    var x = _forwardAxis[i] as Dictionary<string, object>;
                    var variant = new AxesVariant();

                    variant.param.width = x.GetFloat("width");
                    variant.param.basePoint = new Vector2(
                        x.GetFloat("x"),
                        x.GetFloat("y")
                        );

                    prefab.forwardAxisList.Add(variant);
                }

                // подвеска
                var suspension = physic.GetJSON("suspension");

                // задняя подвеска
                var _backSuspension = suspension.GetArray("back");

                // Every suspension entry carries a condition. When an entry has none, the "always"
                // description is passed to Condition.ParceJSON, and GetBackSuspension chooses
                // among these entries.
                prefab.backSuspensionList = new List<SuspensionVariant>(_backSuspension.Count);
                for (int i = 0; i < _backSuspension.Count; i++)
                {
                    var x = _backSuspension[i] as Dictionary<string, object>;
                    var variant = new SuspensionVariant();

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    // A nonzero "config" value marks the entry as configurable. The plain keys
                    // then fill the Min fields and the "...Max" keys fill the Max fields. For
                    // example, height 0.3 with heightMax 0.4 gives fixedHeightMin 0.3 and
                    // fixedHeightMax 0.4.
                    if (x.GetInt("config", 0) != 0)
                    {
                        variant.param.configurable = true;

                        variant.param.fixedHeightMax = x.GetFloat("heightMax", 0f);

                        variant.param.stiffnessMax = x.GetFloat("stiffnessMax", 0f);
                        variant.param.strokeMax = x.GetFloat("strokeMax", 0f);
                        variant.param.dampingMax = x.GetFloat("dampingMax", 0f);

                        variant.param.fixedHeightMin = x.GetFloat("height", 0f);

                        variant.param.stiffnessMin = x.GetFloat("stiffness", 0f);
                        variant.param.strokeMin = x.GetFloat("stroke", 0f);
                        variant.param.dampingMin = x.GetFloat("damping", 0f);
                    }
                    else
                    {

                        // A non-configurable entry stores single fixed values from the same plain
                        // keys, and its Min and Max fields keep their defaults.
                        variant.param.fixedHeight = x.GetFloat("height", 0f);

                        variant.param.stiffness = x.GetFloat("stiffness", 0f);
                        variant.param.stroke = x.GetFloat("stroke", 0f);
                        variant.param.damping = x.GetFloat("damping", 0f);
                    }

                    prefab.backSuspensionList.Add(variant);
                }

                // передняя подвеска
                var _forwardSuspension = suspension.GetArray("forward");

                // Same layout and key names as the back suspension, so keep the two loops in step
                // when adding or renaming keys.
                prefab.forwardSuspensionList = new List<SuspensionVariant>(_forwardSuspension.Count);
                for (int i = 0; i < _forwardSuspension.Count; i++)
                {
                    var x = _forwardSuspension[i] as Dictionary<string, object>;
                    var variant = new SuspensionVariant();

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    if (x.GetInt("config", 0) != 0)
                    {
                        variant.param.configurable = true;

                        variant.param.fixedHeightMax = x.GetFloat("heightMax", 0f);

                        variant.param.stiffnessMax = x.GetFloat("stiffnessMax", 0f);
                        variant.param.strokeMax = x.GetFloat("strokeMax", 0f);
                        variant.param.dampingMax = x.GetFloat("dampingMax", 0f);

                        variant.param.fixedHeightMin = x.GetFloat("height", 0f);

                        variant.param.stiffnessMin = x.GetFloat("stiffness", 0f);
                        variant.param.strokeMin = x.GetFloat("stroke", 0f);
                        variant.param.dampingMin = x.GetFloat("damping", 0f);
                    }
                    else
                    {
                        variant.param.fixedHeight = x.GetFloat("height", 0f);
                        variant.param.stiffness = x.GetFloat("stiffness", 0f);
                        variant.param.stroke = x.GetFloat("stroke", 0f);
                        variant.param.damping = x.GetFloat("damping", 0f);
                    }

                    prefab.forwardSuspensionList.Add(variant);
                }


                var _wheels = physic.GetJSON("wheels");

                var _backWhells  = _wheels.GetArray("back");

                // Each wheel entry reads radius, tyreHeight, width and pressure. As with the axes,
                // only entry 0 is exposed, through backWheel and forwardWheel.
                prefab.backWheelsList = new List<WheelsVariant>(_backWhells.Count);
                for (int i = 0; i < _backWhells.Count; i++)
                {
                    var x = _backWhells[i] as Dictionary<string, object>;
                    var variant = new WheelsVariant();

                    variant.param.radius = x.GetFloat("radius");

                    variant.param.tyreHeight = x.GetFloat("tyreHeight");
                    variant.param.width = x.GetFloat("width");
                    variant.param.pressure = x.GetFloat("pressure");


                    prefab.backWheelsList.Add(variant);
                }

                var _forwardWheels = _wheels.GetArray("forward");

                prefab.forwardWheelsList = new List<WheelsVariant>(_forwardWheels.Count);
                for (int i = 0; i < _forwardWheels.Count; i++)
                {
                    var x = _forwardWheels[i] as Dictionary<string, object>;
                    var variant = new WheelsVariant();

                    variant.param.radius = x.GetFloat("radius");

                    variant.param.tyreHeight = x.GetFloat("tyreHeight");
                    variant.param.width = x.GetFloat("width");
                    variant.param.pressure = x.GetFloat("pressure");


                    prefab.forwardWheelsList.Add(variant);
                }

                // шины

                // сцепление — множитель, учитывающий особенности трения конкретной модели шин.
                var _wheelsGrip = physic.GetArray("grip", 10);

                // Each grip entry defaults to 0.1 and to an "always" condition. GetWheelsGrip adds
                // up the matching entries instead of picking one.
                prefab.gripVariants = new List<WheelsGripVariant>(_wheelsGrip.Count);

                for(int i = 0; i<_wheelsGrip.Count; i++){
                var x = _wheelsGrip[i] as Dictionary<string, object>;
                    var variant = new WheelsGripVariant();

                    variant.grip = x.GetFloat("grip", 0.1f);
                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.gripVariants.Add(variant);
                }

                var _wheelsHeating = physic.GetArray("heating", 10);

                // With no heating data, a single unconditional variant with zone 8 and efficiency
                // 1 is used. A warning is logged so the gap in the data shows up at load time.
                if (_wheelsHeating.Count == 0){

                    prefab.heatingVariants = new List<WheelsHeatingVariant>(1);
                    var variant = new WheelsHeatingVariant();
                    variant.condition = new DB.Conditions.Always();
                    variant.param = new HeatingParams(8, 1f);                 
                    prefab.heatingVariants.Add(variant);
                    
                    Debug.LogWarning("Нет данный о прогреве для " + prefab.model);

                }else{
                    
                    // Entry 0 acts as the base value in GetWheelsHeating, whatever its condition.
                    // Later entries are added on top only when their condition passes.
                    prefab.heatingVariants = new List<WheelsHeatingVariant>(_wheelsHeating.Count);

                    for(int i = 0; i<_wheelsHeating.Count; i++){
                        
                        var x = _wheelsHeating[i] as Dictionary<string, object> ;
                        var variant = new WheelsHeatingVariant();

                        variant.param = new HeatingParams(
                            x.GetInt("zone", 0) ,
                            x.GetFloat("eff", 0)
                        );
                          
                        variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                        prefab.heatingVariants.Add(variant);
                    }
                }

                // A prefab needs at least one gearbox entry. An empty list aborts parsing with the
                // model id in the message.
                var _gbx = physic.GetArray("gbx", 10);

                if (_gbx.Count == 0)
                {
                    throw new Exception("Transmisison undefined " + prefab.model);
                }

                prefab.transmissionList = new List<TransmissionVariant>(_gbx.Count);

                for (int i = 0; i < _gbx.Count; i++)
                {
                    Dictionary<string, object> x = _gbx.GetJSON(i) ;
                    var variant = new TransmissionVariant();

                    // Any nonzero "config" value counts as true; 0 or a missing key counts as
                    // false.
                    variant.param.config = (x.GetInt("config", 0) == 0) ? false : true;

                    variant.param.gearsCount = x.GetInt("count", 4);

                    variant.param.finalGear = x.GetFloat("final", 3.2f); //  ведущий мост -- 0
                    // When "finalm" is absent, the maximum is 1.2 times the final gear. For
                    // example, the default 3.2 gives 3.84.
                    variant.param.finalGearMax = x.GetFloat("finalm", variant.param.finalGear * 1.2f);

                    // Each missing gear key falls back on its own default, so an entry can
                    // override just some of the ratios.
                    variant.param.gear_0 = x.GetFloat("gear_0", 4.3f);  //задний ход -- 7
                    variant.param.gear_1 = x.GetFloat("gear_1", 2.15f);
                    variant.param.gear_2 = x.GetFloat("gear_2", 1.4333334f);
                    variant.param.gear_3 = x.GetFloat("gear_3", 1.075f);
                    variant.param.gear_4 = x.GetFloat("gear_4", 0.860f);
                    variant.param.gear_5 = x.GetFloat("gear_5", 0.7166667f);
                    variant.param.gear_6 = x.GetFloat("gear_6", 0.61428577f); // 6 передача -- 6


                    // Each maximum defaults to 1.2 times its gear after that gear's own default
                    // has been applied. For example, gear_1 at 2.15 gives gearMax_1 of 2.58.
                    variant.param.gearMax_0 = x.GetFloat("gearm_0", variant.param.gear_0 * 1.2f);
                    variant.param.gearMax_1 = x.GetFloat("gearm_1", variant.param.gear_1 * 1.2f);
                    variant.param.gearMax_2 = x.GetFloat("gearm_2", variant.param.gear_2 * 1.2f);
                    variant.param.gearMax_3 = x.GetFloat("gearm_3", variant.param.gear_3 * 1.2f);
                    variant.param.gearMax_4 = x.GetFloat("gearm_4", variant.param.gear_4 * 1.2f);
                    variant.param.gearMax_5 = x.GetFloat("gearm_5", variant.param.gear_5 * 1.2f);
                    variant.param.gearMax_6 = x.GetFloat("gearm_6", variant.param.gear_6 * 1.2f);

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.transmissionList.Add(variant);
                }

                var trans_time = physic.GetArray("gbxt", 10);

                // Min and max default to 0.3 and 0.5. An empty list is not rejected here, but
                // GetTransmissionTiming reads entry 0, so the data needs at least one entry.
                prefab.transmissionTimingList = new List<TransmissionTimingVariant>(trans_time.Count);

                for (int i = 0; i < trans_time.Count; i++)
                {
                    var x = trans_time[i] as Dictionary<string, object>;
                    var variant = new TransmissionTimingVariant();

                    variant.param.min = x.GetFloat("min", 0.3f);
                    variant.param.max = x.GetFloat("max", 0.5f);

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.transmissionTimingList.Add(variant);
                }


                // A prefab needs at least one drive type. The integer "type" is cast straight to
                // DriveType.
                var driveTypes = physic.GetArray("drvType", 10);

                if (driveTypes.Count == 0)
                {
                    throw new Exception("Drive types undefined " + prefab.model);
                }

                prefab.driveTypeParams = new List<DriveTypeVariants>(driveTypes.Count);

                for (int i = 0; i < driveTypes.Count; i++)
                {
                    var x = driveTypes[i] as Dictionary<string, object>;
                    var variant = new DriveTypeVariants();

                    variant.param = (DriveType)x.GetInt("type", 0);

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.driveTypeParams.Add(variant);
                }

                var driveR = physic.GetArray("drvR", 10);

                if (driveR.Count == 0)
                {
                    throw new Exception("DriveRatos " + prefab.model);
                }

                prefab.driveRatiosParams = new List<DriveRatiosVariants>(driveR.Count);

                for (int i = 0; i < driveR.Count; i++)
                {
                    var x = driveR[i] as Dictionary<string, object>;
                    var variant = new DriveRatiosVariants();

                    // Integer values are multiplied by 0.10471976. For example, the default load
                    // of 1200 becomes about 125.66, and the default unload of 800 becomes about
                    // 83.78.
                    variant.param.load = x.GetInt("load", 1200) * 0.10471976f;
                    variant.param.unload = x.GetInt("unload", 800) * 0.10471976f;

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.driveRatiosParams.Add(variant);
                }

                // нитрокси
                var _driveNitrous = physic.GetJSON("drvNO", 10);

                // One condition gates all nitrous data. GetDriveNitrous checks it before looking
                // at the per-entry conditions in "list".
                prefab.driveNitrous_Condition = DB.Conditions.Condition.ParceJSON(_driveNitrous.GetJSON("condition", "{\"type\":\"always\"}"));

                var driveNitrousParams = _driveNitrous.GetArray("list");

                prefab.driveNitrousParams = new List<DriveNitrousVariants>(driveNitrousParams.Count);

                for (int i = 0; i < driveNitrousParams.Count; i++)
                {
                    var x = driveNitrousParams[i] as Dictionary<string, object>;
                    var variant = new DriveNitrousVariants();

                    variant.param.torque = x.GetFloat("torq", 0);
                    variant.param.time = x.GetFloat("time", 0);

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.driveNitrousParams.Add(variant);
                }

                // A prefab needs at least one mass entry. Each entry defaults to 1500, and
                // GetBodyMass adds up the matching ones.
                var bodyMass = physic.GetArray("bodyM", 1);

                if (bodyMass.Count == 0)
                {
                    throw new Exception("Mass undefined " + prefab.model);
                }

                prefab.massList = new List<BodyMassVariants>(bodyMass.Count);

                for (int i = 0; i < bodyMass.Count; i++)
                {
                    var x = bodyMass[i] as Dictionary<string, object>;
                    var variant = new BodyMassVariants();

                    variant.massDelta = x.GetInt("mass", 1500);

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.massList.Add(variant);
                }

                // Mass Center
                var bodyMassCenter = physic.GetArray("bodyMC", 1);

                if (bodyMassCenter.Count == 0)
                {
                    throw new Exception("Mass center undefined " + prefab.model);
                }

                prefab.massCenterList = new List<BodyMassCenterVariants>(bodyMassCenter.Count);

                for (int i = 0; i < bodyMassCenter.Count; i++)
                {
                    var x = bodyMassCenter[i] as Dictionary<string, object>;
                    var variant = new BodyMassCenterVariants();

                    // Each centre-of-mass entry is an offset that defaults to (0.1, 0.6).
                    // GetBodyMassCenter adds up the matching offsets.
                    variant.offset = new Vector2(
                        x.GetFloat("x", 0.1f),
                        x.GetFloat("y", 0.6f)
                    );

                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.massCenterList.Add(variant);
                }

                // Парамертиры кривой крутящего момента -----------------------
                var engine = root.GetJSON("engine");

                var baseEngineParams = engine.GetJSON("base", 10);

                // "maxRatios" is kept as an integer and also scaled by 0.10471976. For example,
                // 7000 gives about 733.04 in _engineMaxRations.
                prefab._engineMaxRPM = baseEngineParams.GetInt("maxRatios", 0);
                prefab._engineMaxRations = prefab._engineMaxRPM * 0.10471976f;//0.1047197551

                // These base parameters are the starting point that GetEngineCurve adjusts with
                // upgrade modifiers.
                prefab.baseEngineParams = EngineCurveParams.ParceJSON(baseEngineParams);

                var _engineParamsAffectList = engine.GetArray("affectList", 10);
                // When the affect list is empty, engineParamsModificator stays null.
                // GetEngineCurve checks for null before it loops over the modifiers.
                if (_engineParamsAffectList.Count != 0)
                {
                    prefab.engineParamsModificator = new EngineCurveParams[_engineParamsAffectList.Count];

                    for (int i = 0; i < prefab.engineParamsModificator.Length; i++)
                    {
                        // Entries that are not JSON objects are parsed from "{}", so they still
                        // produce a modifier object.
                        prefab.engineParamsModificator[i] = EngineCurveParams.ParceJSON(_engineParamsAffectList.GetJSON(i, "{}"));
                    }
                }

                // реакция корпуса на нагрузку 
                var _animTorq = physic.GetArray("animTorq", 10);

                if (_animTorq.Count == 0)
                {
                    throw new Exception("animTorq " + prefab.model);
                }

                prefab.animationTorquesList = new List<AnimationTorquesVariant>(_animTorq.Count);

                for(int i = 0; i<_animTorq.Count; i++){
                var x = _animTorq[i] as Dictionary<string, object>;
                    var variant = new AnimationTorquesVariant();

                    // Roll and pitch are scaled by 1000. For example, the defaults 1.5 and 2.2
                    // become (1500, 2200).
                    variant.torque = new Vector2(
                        x.GetFloat("roll", 1.5f) * 1000,
                        x.GetFloat("pitch", 2.2f)* 1000
                    );
                    variant.condition = DB.Conditions.Condition.ParceJSON(x.GetJSON("condition", "{\"type\":\"always\"}"));

                    prefab.animationTorquesList.Add(variant);
                }


                // Положение кабины и глаз ---------------------------
                var effects = root.GetJSON("effects");

                // Параметры камеры
                var cockpitCamera = effects.GetJSON("cptCam");

                // The cockpit camera, hands, pilot and particle collider sections are required. A
                // missing section, seen as GetJSON returning null, aborts parsing.
                if (cockpitCamera == null)
                {
                    throw new Exception("CockpitCamera osition undefined. " + prefab.model);
                }
                prefab._cockpitCameraPosition.position = new Vector3(
                    cockpitCamera.GetFloat("posX", 0),
                    cockpitCamera.GetFloat("posY", 0),
                    cockpitCamera.GetFloat("posZ", 0)
                );

                // The three offset curves come from GetCurve under "accelX", "accelY" and
                // "accelP", and are stored next to the fixed position.
                prefab._cockpitCameraPosition.xOffsetByAccel = cockpitCamera.GetCurve("accelX");
                prefab._cockpitCameraPosition.yOffsetByAccel = cockpitCamera.GetCurve("accelY");
                prefab._cockpitCameraPosition.pitchByAccel = cockpitCamera.GetCurve("accelP");



                var cockpitHand = effects.GetJSON("cptHand");
                if (cockpitHand == null)
                {
                    throw new Exception("Hands position undefined. " + prefab.model);
                }

                prefab._cockpitHandsParams.position = new Vector3(
                    cockpitHand.GetFloat("posX", 0),
                    cockpitHand.GetFloat("posY", 0),
                    cockpitHand.GetFloat("posZ", 0)
                );

                // The position is read from "swX", "swY" and "swZ". The scalar fields after it
                // each come from a single key and default to 0.
                prefab._cockpitHandsParams.swPosition = new Vector3(
                    cockpitHand.GetFloat("swX", 0),
                    cockpitHand.GetFloat("swY", 0),
                    cockpitHand.GetFloat("swZ", 0)
                );

                prefab._cockpitHandsParams.swAngle = cockpitHand.GetFloat("swD", 0);
                prefab._cockpitHandsParams.swRadius = cockpitHand.GetFloat("swR", 0);

                prefab._cockpitHandsParams.swHeight = cockpitHand.GetFloat("swH", 0);

                prefab._cockpitHandsParams.girth = cockpitHand.GetFloat("girth", 0);

                prefab._cockpitHandsParams.swRoll = cockpitHand.GetFloat("swA", 0);

                prefab._cockpitHandsParams.gbxPosition = new Vector3(
                    cockpitHand.GetFloat("gbX", 0),
                    cockpitHand.GetFloat("gbY", 0),
                    cockpitHand.GetFloat("gbZ", 0)
                );



                var _pilotParams = effects.GetJSON("pltShrd");

                if (_pilotParams == null)
                {
                    throw new Exception("Pilot data undefined. " + prefab.model);
                }

                prefab._pilotParams.position = new Vector3(
                    _pilotParams.GetFloat("posX", 0),
                    _pilotParams.GetFloat("posY", 0),
                    _pilotParams.GetFloat("posZ", 0)
                );

                // выхлоп

                var blowoff = effects.GetJSON("blowoff", "{}");

                var _blowoffVariants = new BlowoffVariants();

                _blowoffVariants.variant.id = (Cars.Effects.BlowoffID)
                            blowoff.GetInt("id", 0);
                        _blowoffVariants.condition = DB.Conditions.Condition.ParceJSON(blowoff.GetJSON("condition", "{\"type\":\"always\"}"));

                prefab._blowoffVariants = new BlowoffVariants[] { _blowoffVariants };

                // партикли

                var partColider = effects.GetJSON("prtCldr");

                if (partColider == null)
                {
                    throw new Exception("Particle Collider data undefined. " + prefab.model);
                }

                // Only the X and Z keys are read; they fill the Vector2's x and y for both
                // position and size.
                prefab._particleCollider.position = new Vector2(
                    partColider.GetFloat("posX", 0),
                    partColider.GetFloat("posZ", 0)
                );

                prefab._particleCollider.size = new Vector2(
                    partColider.GetFloat("sizeX", 0),
                    partColider.GetFloat("sizeZ", 0)
                );

                // Styling varaints
                var styling = root.GetJSON("styling");

                // Eight slots, indexed by the integer value of StylingSlots. Every slot is filled
                // by the end of parsing, either from data or with a default array.
                prefab._stylingVariant = new StylingVariantDescription[8][];

                var _stylingSlots = styling.GetJSON("slots");

                foreach (var item in _stylingSlots)
                {

                    // The starting value is overwritten by every case, and any unrecognised key
                    // throws in the default branch, so no unknown slot reaches the array.
                    StylingSlots partSlot = StylingSlots.backBumber;
                    switch (item.Key)
                    {
                        case "frontBumber":
                            partSlot = StylingSlots.frontBumber;
                            break;
                        case "frontLight":
                            partSlot = StylingSlots.frontLight;
                            break;
                        case "hood":
                            partSlot = StylingSlots.hood;
                            break;
                        case "backBumber":
                            partSlot = StylingSlots.backBumber;
                            break;
                        case "backLight":
                            partSlot = StylingSlots.backLight;
                            break;
                        case "skirt":
                            partSlot = StylingSlots.skirt;
                            break;
                        case "spoiler":
                            partSlot = StylingSlots.spoiler;
                            break;
                        case "decoration":
                            partSlot = StylingSlots.decor;
                            break;


                        default:
                            throw new Exception("Unknown part " + item.Key);
                    }



                    // Each slot's value is expected to be a JSON array of variant objects.
                    var _stylingVarints = item.Value as List<object>;

                    // Index 0 always holds a default description and the data variants follow it.
                    // For example, three variants in JSON give an array of four.
                    var _arrayStyling = new StylingVariantDescription[_stylingVarints.Count + 1];

                    _arrayStyling[0] = new StylingVariantDescription();

                    for (int i = 0; i < _stylingVarints.Count; i++)
                    {
                        var x = _stylingVarints[i] as Dictionary<string, object>;

                        StylingVariantDescription variant = new StylingVariantDescription();

                        variant.variantId = x.GetInt("variant", 0);
                        variant.costSilver = x.GetInt("costSilver", 0);
                        variant.costGold = x.GetInt("costGold", 0);
                        variant.tier = x.GetInt("tier", 0);

                        _arrayStyling[i + 1] = variant;
                    }

                    // If a slot name appears more than once, the duplicate is only logged and the
                    // later array replaces the earlier one.
                    if (prefab._stylingVariant[(int)partSlot] != null)
                    {
                        Debug.Log("Styling slot already definiton " + (int)partSlot);
                    }

                    prefab._stylingVariant[(int)partSlot] = _arrayStyling;
                }

                // Slots with no data get a one-element array holding just the default description,
                // so later index lookups never find a null slot.
                for (int i = 0; i < prefab._stylingVariant.Length; i++)
                {
                    if (prefab._stylingVariant[i] == null)
                    {
                        Debug.Log("Prefab " + prefab.model + " have no  styling slot definition " + i);

                        var _arrayStyling = new StylingVariantDescription[1];
                        _arrayStyling[0] = new StylingVariantDescription();
                        prefab._stylingVariant[i] = _arrayStyling;
                    }
                }

                // Тюнинг -------------------------
                var uprades = root.GetJSON("upgrades");

                var upgradeList = uprades.GetArray("list", 10);

                var maxTuneId = uprades.GetInt("maxIndex", 30);

                // The array has maxIndex + 1 entries (31 with the default of 30) and is indexed
                // directly by upgrade id. Every parsed id must therefore lie between 0 and
                // maxIndex.
                prefab.upgradesList = new UpgradeDesc[maxTuneId + 1];

                for (int i = 0; i < upgradeList.Count; i++)
                {
                    var u = upgradeList.GetJSON(i);
                    var upgrade = UpgradeDesc.ParseJSON(u);
                    prefab.upgradesList[upgrade.id] = upgrade;
                }

                return prefab;
            }

            #endregion
            #endregion

            #region Physis

            #region axis
            /// <summary>
            /// Axis variants carry no condition, which is why only entry 0 is ever used.
            /// </summary>
            struct AxesVariant
            {
                public AxisParam param;
            }

            List<AxesVariant> backAxisList;
            List<AxesVariant> forwardAxisList;

            /// <summary>
            /// Both properties read entry 0, so the JSON must supply at least one entry for each
            /// axis.
            /// </summary>
            public AxisParam backAxis { get { return backAxisList[0].param; } }
            public AxisParam forwardAxis { get { return forwardAxisList[0].param; } }

            #endregion

            #region suspension

            struct SuspensionVariant
            {
                public SuspensionParams param;
                public DB.Conditions.Condition condition;
            }

            List<SuspensionVariant> backSuspensionList;
            List<SuspensionVariant> forwardSuspensionList;

            /// <summary>
            /// Scans from the end, so the last entry whose condition passes wins. For example, with
            /// entries [always, A, B], where only A passes, entry 1 is returned. If nothing passes,
            /// entry 0 is returned without a check.
            /// </summary>
            public SuspensionParams GetBackSuspension(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                for (int i = backSuspensionList.Count - 1; i >= 0; i--)
                {
                    var item = backSuspensionList[i];

                    if (item.condition.Check())
                    {
                        return item.param;
                    }
                }

                return backSuspensionList[0].param;
            }

            /// <summary>
            /// Same rule as GetBackSuspension, applied to the forward list.
            /// </summary>
            public SuspensionParams GetForwardSuspension(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                for (int i = forwardSuspensionList.Count - 1; i >= 0; i--)
                {
                    var item = forwardSuspensionList[i];

                    if (item.condition.Check())
                    {
                        return item.param;
                    }
                }

                return forwardSuspensionList[0].param;
            }

            #endregion

            #region wheels

            struct WheelsVariant
            {
                public WheelParams param;
            }

            List<WheelsVariant> backWheelsList;
            List<WheelsVariant> forwardWheelsList;

            /// <summary>
            /// Only entry 0 is exposed, so each wheel list needs at least one entry.
            /// </summary>
            public WheelParams backWheel{ get { return backWheelsList[0].param; } }
            public WheelParams forwardWheel { get { return forwardWheelsList[0].param; } }

            #endregion

            #region wheels tire
            struct WheelsGripVariant
            {
                public float grip;
                public DB.Conditions.Condition condition;
            }

            List<WheelsGripVariant> gripVariants;

            /// <summary>
            /// Adds the grip of every matching entry instead of choosing one. For example, 0.1 with
            /// "always" plus 0.05 from a passing condition gives 0.15, and no matches give 0.
            /// </summary>
            public float GetWheelsGrip(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                float grip = 0;

                for (int i = 0; i < gripVariants.Count; i++)
                {
                    var item = gripVariants[i];
                    if (item.condition.Check())
                    {
                        grip += item.grip;
                    }
                }

                return grip;
            }

            struct WheelsHeatingVariant
            {
                public HeatingParams param;
                public DB.Conditions.Condition condition;
            }

            List<WheelsHeatingVariant> heatingVariants;

            /// <summary>
            /// Starts from entry 0 without checking its condition, then calls Add with each later
            /// entry whose condition passes.
            /// </summary>
            public HeatingParams GetWheelsHeating(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                var heating = heatingVariants[0].param;

                for (int i = 1; i < heatingVariants.Count; i++)
                {
                    var item = heatingVariants[i];

                    if (item.condition.Check()){
                        heating.Add(item.param);
                    }
                }

                return heating;
            }

            #endregion

            #region engine

            int _engineMaxRPM;
            float _engineMaxRations;

            public int engineMaxRPM { get { return _engineMaxRPM; } }
            public float engineMaxRatios { get { return _engineMaxRations; } }

            EngineCurveParams baseEngineParams;
            EngineCurveParams[] engineParamsModificator;

            /// <summary>
            /// Static scratch buffers shared by all prefabs and overwritten on every GetEngineCurve
            /// call. Callers must use the returned curve, not these arrays.
            /// </summary>
            static float[] curveBaseValues = new float[7];
            static float[] curveBasePositions = new float[7];
            /// <summary>
            /// Builds a seven-key torque curve for the car. Key positions come from the shape
            /// parameters and key values come from the value_0 to value_6 fractions, and upgrades
            /// the car has enabled adjust both. The result is written into the given curve, or into
            /// a new one when target is null.
            /// </summary>
            public AnimationCurve GetEngineCurve(AnimationCurve target, Car car)
            {

                AnimationCurve animCurve = target;

                // Resets the positions on every call, because the previous call rewrote positions
                // 1 to 5 below.
                curveBasePositions[0] = 0f;
                curveBasePositions[1] = 0.166f;
                curveBasePositions[2] = 0.333f;
                curveBasePositions[3] = 0.5f;
                curveBasePositions[4] = 0.666f;
                curveBasePositions[5] = 0.833f;
                curveBasePositions[6] = 1f;

                // A null target gets a new curve with seven keys at value 0.1. A curve that is
                // passed in must already have at least seven keys, because MoveKey works by index.
                if (animCurve == null)
                {
                    animCurve = new AnimationCurve();
                    for (int i = 0; i < curveBasePositions.Length; i++)
                    {
                        animCurve.AddKey(new Keyframe(curveBasePositions[i], 0.1f));
                    }
                }

                float maxRPM = _engineMaxRations;

                float minTorque = baseEngineParams.minTorque;
                float maxTorque = baseEngineParams.maxTorque;

                float shapePeak = baseEngineParams.shapePeak;
                float shapeLow = baseEngineParams.shapeLow;
                float shapeHigh = baseEngineParams.shapeHigh;

                curveBaseValues[0] = baseEngineParams.value_0;
                curveBaseValues[1] = baseEngineParams.value_1;
                curveBaseValues[2] = baseEngineParams.value_2;
                curveBaseValues[3] = baseEngineParams.value_3;
                curveBaseValues[4] = baseEngineParams.value_4;
                curveBaseValues[5] = baseEngineParams.value_5;
                curveBaseValues[6] = baseEngineParams.value_6;

                // Modifiers apply only for upgrades where car.GetUpgradeState returns true. Each
                // one adds to the running values or shifts the peak.
                if (engineParamsModificator != null)
                {
                    for (int i = 0; i < engineParamsModificator.Length; i++)
                    {
                        EngineCurveParams p = engineParamsModificator[i];

                        if (car.GetUpgradeState(p.upgradeId)){
                            
                            // A positive modifier moves the peak toward 1 and a negative one moves
                            // it toward 0, both through Lerp, which clamps t to 0..1. For example,
                            // a peak of 0.5 with 0.2 becomes 0.6, and with -0.2 it becomes 0.4.
                            if (p.shapePeak >= 0)
                            {
                                shapePeak = Mathf.Lerp(shapePeak, 1, p.shapePeak);
                            }
                            else {
                                shapePeak = Mathf.Lerp(shapePeak, 0, -p.shapePeak);    
                            }

                            // The low and high shape values, the torque limits and the seven value
                            // fractions all add up across the enabled modifiers.
                            shapeLow += p.shapeLow;
                            shapeHigh += p.shapeHigh;

                            minTorque += p.minTorque;
                            maxTorque += p.maxTorque;

                            curveBaseValues[0] += p.value_0;
                            curveBaseValues[1] += p.value_1;
                            curveBaseValues[2] += p.value_2;
                            curveBaseValues[3] += p.value_3;
                            curveBaseValues[4] += p.value_4;
                            curveBaseValues[5] += p.value_5;
                            curveBaseValues[6] += p.value_6;
                        }
                    }
                }

                // The peak splits the 0..1 axis in two: level scales the keys below the peak and
                // level2 scales the keys above it.
                float level = shapePeak;
                float level2 = 1 - shapePeak;

                curveBasePositions[3] = shapePeak;
                // Positive shapeLow pulls keys 1 and 2 toward 0, and negative shapeLow pushes them
                // toward the peak. With the peak at 0.5, shapeLow 0 gives 0.165 and 0.33, shapeLow
                // 0.5 gives 0.0825 and 0.165, and shapeLow -0.5 gives 0.33 and 0.4125.
                if (shapeLow > 0)
                {
                    curveBasePositions[1] = (1 - shapeLow) * 0.330f * level;
                    curveBasePositions[2] = (1 - shapeLow) * 0.660f * level;
                }
                else
                {
                    curveBasePositions[1] = (0.330f - shapeLow * 0.66f) * level;
                    curveBasePositions[2] = (0.660f - shapeLow * 0.33f) * level;
                }

                // Positive shapeHigh pushes keys 4 and 5 toward 1. With the peak at 0.5, shapeHigh
                // 0 gives 0.665 and 0.83, and shapeHigh 0.5 gives 0.83 and 0.9125. Keys 0 and 6
                // stay at 0 and 1.
                if (shapeHigh > 0)
                {
                    curveBasePositions[4] = (0.330f + shapeHigh * 0.66f) * level2 + shapePeak;
                    curveBasePositions[5] = (0.660f + shapeHigh * 0.33f) * level2 + shapePeak;
                }
                else
                {
                    curveBasePositions[4] = (1.0f + shapeHigh) * 0.330f * level2 + shapePeak;
                    curveBasePositions[5] = (1.0f + shapeHigh) * 0.660f * level2 + shapePeak;
                }
                float deltaTorque = maxTorque - minTorque;

                for (int i = 0; i < curveBasePositions.Length; i++)
                {
                    // Each value is a fraction of the gap between minTorque and maxTorque. For
                    // example, with min 100, max 300 and a value of 0.5, the key's torque is 200.
                    float torque = minTorque + deltaTorque * curveBaseValues[i];

                    animCurve.MoveKey(i, new Keyframe(curveBasePositions[i], torque));
                }
                for (int i = 0; i < curveBasePositions.Length; i++)
                {
                    // Tangents are smoothed in a separate pass after every key has moved, so each
                    // key is smoothed against its neighbours' final positions.
                    animCurve.SmoothTangents(i, 0);
                }
                return animCurve;
            }
            #endregion

            #region transmission 

            struct TransmissionVariant
            {
                public TransmissionParams param;
                public DB.Conditions.Condition condition;
            }

            List<TransmissionVariant> transmissionList;

            /// <summary>
            /// Returns the last gearbox variant whose condition passes. Unlike the suspension
            /// getters there is no fallback, so a list where no entry matches throws.
            /// </summary>
            public TransmissionParams GetTransmissionParams(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                for (int i = transmissionList.Count - 1; i >= 0; i--)
                {
                    var item = transmissionList[i];

                    if (item.condition.Check())
                    {
                        return item.param;
                    }
                }

                throw new Exception("Transmission params undefined");
            }

            struct TransmissionTimingVariant
            {
                public TransmissionTiming param;
                public DB.Conditions.Condition condition;
            }

            List<TransmissionTimingVariant> transmissionTimingList;

            /// <summary>
            /// Starts from entry 0 without checking its condition, then calls Add with each later
            /// matching entry. It needs at least one timing entry.
            /// </summary>
            public TransmissionTiming GetTransmissionTiming(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                var p = transmissionTimingList[0].param;

                for (int i = 1; i <  transmissionTimingList.Count; i++)
                {
                    var item = transmissionTimingList[i];

                    if (item.condition.Check())
                    {
                        p.Add(item.param);
                    }
                }

                return p;
            }

            #endregion

            #region Nitro

            struct DriveRatiosVariants
            {
                public DriveRatios param;
                public DB.Conditions.Condition condition;
            }

            List<DriveRatiosVariants> driveRatiosParams;

            /// <summary>
            /// Returns the last matching entry and throws when none passes. Parsing already
            /// rejected an empty list.
            /// </summary>
            public DriveRatios GetDriveRatios(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                for (int i = driveRatiosParams.Count - 1; i >= 0; i--)
                {
                    var item = driveRatiosParams[i];

                    if (item.condition.Check())
                    {
                        return item.param;
                    }
                }

                throw new Exception("Drive ratios undefined");
            }

            struct DriveNitrousVariants
            {
                public DriveNitrous param;
                public DB.Conditions.Condition condition;
            }

            List<DriveNitrousVariants> driveNitrousParams;
            DB.Conditions.Condition driveNitrous_Condition;

            /// <summary>
            /// When the gate condition fails, a default DriveNitrous is returned. Otherwise enabled
            /// is set and the time and torque of every matching entry are added up, so the scan
            /// order does not affect the result.
            /// </summary>
            public DriveNitrous GetDriveNitrous(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                if (driveNitrous_Condition.Check())
                {

                    var p = new DriveNitrous();
                    p.enabled = true;

                    for (int i = driveNitrousParams.Count - 1; i >= 0; i--)
                    {
                        var item = driveNitrousParams[i];

                        if (item.condition.Check())
                        {
                            var param = item.param;

                            p.time += param.time;
                            p.torque += param.torque;

                        }
                    }

                    return p;
                }
                else {
                    return new DriveNitrous();
                }
            }

            #endregion

            #region DriveType

            struct DriveTypeVariants
            {
                public DriveType param;
                public DB.Conditions.Condition condition;
            }

            List<DriveTypeVariants> driveTypeParams;

            /// <summary>
            /// Returns the last matching drive type and throws when no entry's condition passes.
            /// </summary>
            public DriveType GetDriveType(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                for (int i = driveTypeParams.Count - 1; i >= 0; i--)
                {
                    var item = driveTypeParams[i];

                    if (item.condition.Check())
                    {
                        return item.param;
                    }
                }

                throw new Exception("Drive types undefined");
            }
            #endregion

            #region Body Mass/MassCenter

            struct BodyMassVariants
            {
                public float massDelta;
                public DB.Conditions.Condition condition;
            }

            List<BodyMassVariants> massList;

            /// <summary>
            /// Adds the mass of every matching entry. For example, an "always" base of 1500 plus a
            /// passing entry of 50 gives 1550, and no matches give 0.
            /// </summary>
            public float GetBodyMass(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                float mass = 0;

                for (int i = 0; i < massList.Count; i++)
                {
                    var item = massList[i];

                    if (item.condition.Check())
                    {
                        mass += item.massDelta;
                    }
                }

                return mass;
            }

            struct BodyMassCenterVariants
            {
                public Vector2 offset;
                public DB.Conditions.Condition condition;
            }

            List<BodyMassCenterVariants> massCenterList;

            /// <summary>
            /// Adds the offsets of every matching entry, starting from zero. For example, (0.1,
            /// 0.6) plus (0, -0.05) gives (0.1, 0.55).
            /// </summary>
            public Vector2 GetBodyMassCenter(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                var center = Vector2.zero;

                for (int i = 0; i < massCenterList.Count; i++)
                {
                    var item = massCenterList[i];

                    if (item.condition.Check())
                    {
                        center += item.offset;
                    }
                }

                return center;
            }

            #endregion

            #region Animation

            struct AnimationTorquesVariant
            {
                public Vector2 torque;
                public DB.Conditions.Condition condition;
            }

            List<AnimationTorquesVariant> animationTorquesList;

            /// <summary>
            /// Returns the last matching roll and pitch pair and throws when no entry passes.
            /// Parsing already rejected an empty list.
            /// </summary>
            public Vector2 GerAnimationTorque(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                for (int i = animationTorquesList.Count - 1; i >= 0; i--)
                {
                    var item = animationTorquesList[i];

                    if (item.condition.Check())
                    {
                        return item.torque;
                    }
                }

                throw new Exception("Animation Torques undefined");
            }

            #endregion
            #endregion

            #region Model

            #region Body Styling & Tuning

            StylingVariantDescription[][] _stylingVariant;
            /// <summary>
            /// Exposes the same jagged array used internally, not a copy. Element 0 of each slot is
            /// the default entry added during parsing.
            /// </summary>
            public StylingVariantDescription[][] stylingVariant { get { return this._stylingVariant; } }

            /// <summary>
            /// The slot must be 0 to 7. The search is linear and returns the first entry with a
            /// matching variantId, and an id that is not found throws with the slot and id in the
            /// message.
            /// </summary>
            public StylingVariantDescription GetStylingVariant(int slot, int variantId)
            {
                foreach (var item in _stylingVariant[slot])
                {
                    if (item.variantId == variantId)
                    {
                        return item;
                    }
                }
                throw new Exception("Styling wariant not found "+slot+":"+variantId+" ");
            }

            UpgradeDesc[] upgradesList;

            /// <summary>
            /// Returns the internal array itself, so changes made through it affect every later
            /// GetUpgrade call on this prefab.
            /// </summary>
            public UpgradeDesc[] GetUpgradesList()
            {
                return upgradesList;
            }
            /// <summary>
            /// Indexes directly by id, so the id must be between 0 and maxIndex. Ids without data
            /// return the array element's default value.
            /// </summary>
            public UpgradeDesc GetUpgrade(int id)
            {
                return upgradesList[id];
            }

            #endregion

            #region Cockpit Effect
            CockpitCameraParams _cockpitCameraPosition;
            CockpitHandsParams _cockpitHandsParams;
            PilotParams _pilotParams;

            public CockpitCameraParams cockpitCameraPosition
            {
                get { return _cockpitCameraPosition; }
            }
            // перемещения рук.
            public CockpitHandsParams cockpitHandsParams
            {
                get { return _cockpitHandsParams; }
            }
            public PilotParams pilotParams
            {
                get { return _pilotParams; }
            }
            #endregion

            #region Colider partilce Effect

            ParticleCollider _particleCollider;
            public ParticleCollider particleCollider {  get { return _particleCollider; } }

            #endregion

            #region Blowoff

            struct BlowoffVariants
            {
                public BlowoffParams variant;
                public DB.Conditions.Condition condition;
            }

            BlowoffVariants[] _blowoffVariants;


            static Dictionary<string,int> ann;

            /// <summary>
            /// Returns the last matching blowoff variant, or a disabled one when no condition
            /// passes. Parsing builds exactly one variant, from the optional "blowoff" section.
            /// </summary>
            public BlowoffParams GetBlowoffParams(Car targetCar)
            {
                DB.Conditions.Condition.varCurrentCar = targetCar;

                for (int i = _blowoffVariants.Length - 1; i >= 0; i--)
                {
                    var item = _blowoffVariants[i];

                    if (item.condition.Check())
                    {
                        return item.variant;
                    }
                }

                return new BlowoffParams(Cars.Effects.BlowoffID.disabled);
            }

            #endregion
            #endregion
        }
    }

}
