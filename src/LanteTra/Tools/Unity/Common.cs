/*
 * Unity helpers: a stack-based save and restore of the global UnityEngine.Random state around
 * seeded sections, random seed generation, and conversion of AnimationCurve keys to and from a
 * compact text form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanteTra.UI;
using UnityEngine;

namespace LanteTra.Tools.Unity
{
    public static class Common
    {
        static Stack<UnityEngine.Random.State> randomStates;

        /// <summary>
        /// Each call must be matched by PopRandomSeed; popping without a prior push fails, whether
        /// the stack is null or empty.
        /// </summary>
        public static void PushRandomState(int seed)
        {
            if(randomStates == null)
            {
                randomStates = new Stack<UnityEngine.Random.State>(10);
            }

            randomStates.Push(UnityEngine.Random.state);
            UnityEngine.Random.InitState(seed);
        }

        public static void PopRandomSeed()
        {
            UnityEngine.Random.state = randomStates.Pop();
        }

        public static int GenerateRandomSeed()
        {
            // The upper bound is exclusive, so int.MaxValue itself is never returned.
            return UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }

        /// <summary>
        /// Keys are separated by ';', each as time:value:inTangent:outTangent in invariant culture,
        /// e.g. "0:0:0:1;1:1:1:0" gives two keys. A null input yields a flat line from (0,0) to
        /// (1,0).
        /// </summary>
        public static AnimationCurve CurveDeserealize(string src)
        {
            AnimationCurve curve = new AnimationCurve();

            if (src == null) return AnimationCurve.Linear(0, 0, 1, 0);

            string[] lines = src.Split(';');

            for(int i = 0; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split(':');

                // Entries that are short or fail to parse are skipped silently, and the rest of
                // the curve is still built.
                try
                {
                    curve.AddKey(new Keyframe(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture),
                        float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture)));
                }
                catch
                {
                }


            }

            return curve;
        }

        public static string CurveSerilize(AnimationCurve curve)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(100);
            Keyframe[] keys = curve.keys;

            for (int i = 0; i < keys.Length; i++)
            {
                // Only time, value and the two tangents are written, matching what
                // CurveDeserealize reads; other keyframe settings are not kept.
                builder.Append(keys[i].time.ToString(CultureInfo.InvariantCulture)).Append(":").Append(keys[i].value.ToString(CultureInfo.InvariantCulture)).Append(":")
                    .Append(keys[i].inTangent.ToString(CultureInfo.InvariantCulture)).Append(":").Append(keys[i].outTangent.ToString(CultureInfo.InvariantCulture));

                if (i < keys.Length - 1) builder.Append(";");
            }

            return builder.ToString();
        }
    }
}
