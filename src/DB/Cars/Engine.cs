/*
 * Describes an engine torque curve read from JSON: a torque range, three shape factors and seven
 * lerp values, tagged with the upgrade it belongs to. ToString formats every field except the
 * upgrade ID.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.Progress;
using LanteTra.Common;

namespace DB.Cars
{
    struct EngineCurveParams
    {
        public int upgradeId;
        public float minTorque;
        public float maxTorque;
        public float shapeLow;
        public float shapePeak;
        public float shapeHigh;
        public float value_0;
        public float value_1;
        public float value_2;
        public float value_3;
        public float value_4;
        public float value_5;
        public float value_6;

        public static EngineCurveParams ParceJSON(Dictionary<string, object> root)
        {
            // Torque limits are read as integers and default to 60 and 160. The peak factor
            // defaults to 0.5, while the two side factors and the lerp values use GetFloat's own
            // default.
            return new EngineCurveParams
            {
                upgradeId = root.GetInt("upgrade"),

                minTorque = root.GetInt("minTorque", 60),
                maxTorque = root.GetInt("maxTorque", 160),

                shapePeak = root.GetFloat("peakKoef", 0.5f),
                shapeLow = root.GetFloat("sideLow"),
                shapeHigh = root.GetFloat("sideHigh"),

                value_0 = root.GetFloat("lerp_0"),
                value_1 = root.GetFloat("lerp_1"),
                value_2 = root.GetFloat("lerp_2"),
                value_3 = root.GetFloat("lerp_3"),
                value_4 = root.GetFloat("lerp_4"),
                value_5 = root.GetFloat("lerp_5"),
                value_6 = root.GetFloat("lerp_6"),
            };
        }

        public override string ToString()
        {
            return string.Format(
                "Engine torque: {0}-{1} shape:{2} {3} {4}  values {5} {6} {7} {8} {9} {10} {11}",
                minTorque, maxTorque,
                shapeLow, shapePeak, shapeHigh,
                value_0, value_1, value_2, value_3, value_4, value_5, value_6
            );
        }
    }

}
