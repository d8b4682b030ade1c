/*
 * Holds back and front suspension length, stroke and stiffness, and converts them to and from a
 * compact JSON object. Each key pairs a letter for the quantity (l for length, s for stroke, f for
 * stiffness) with b for back or f for front. ToJSON writes the same six keys that Parce reads.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LanteTra.Common;

namespace DB.Cars
{
    public struct SettingsSuspension
    {
        public float lengthBack;
        public float lengthFrwd;

        public float strokeBack;
        public float strokeFrwd;

        public float stiffnesBack;
        public float stiffnesFrwd;

        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');
            // Invariant culture keeps a dot as the decimal separator under any locale, so the
            // output stays valid JSON.
            stream.Append("\"lb\":").Append(lengthBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"lf\":").Append(lengthFrwd.ToString(CultureInfo.InvariantCulture));

            stream.Append(",\"sb\":").Append(strokeBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"sf\":").Append(strokeFrwd.ToString(CultureInfo.InvariantCulture));

            stream.Append(",\"fb\":").Append(stiffnesBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"ff\":").Append(stiffnesFrwd.ToString(CultureInfo.InvariantCulture));
            stream.Append('}');
        }

        public static SettingsSuspension Parce(Dictionary<string, object> root)
        {
            return new SettingsSuspension
            {
                lengthBack = root.GetFloat("lb"),
                lengthFrwd = root.GetFloat("lf"),

                strokeBack = root.GetFloat("sb"),
                strokeFrwd = root.GetFloat("sf"),

                stiffnesBack = root.GetFloat("fb"),
                stiffnesFrwd = root.GetFloat("ff"),
            };
        }
    }
}
