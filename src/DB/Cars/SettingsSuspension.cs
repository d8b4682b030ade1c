using System.Collections.Generic;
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
            stream.Append("\"lb\":").Append(lengthBack);
            stream.Append(",\"lf\":").Append(lengthFrwd);

            stream.Append(",\"sb\":").Append(strokeBack);
            stream.Append(",\"sf\":").Append(strokeFrwd);

            stream.Append(",\"fb\":").Append(stiffnesBack);
            stream.Append(",\"ff\":").Append(stiffnesFrwd);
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
