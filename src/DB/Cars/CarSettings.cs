/*
 * Holds per-slot suspension settings and writes them as {"susp":{...}}, the same key ParceJSON
 * reads back.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Cars
{
    public class CarSettings
    {
        public SettingsSuspension suspension;

        public void ParceJSON(Dictionary<string, object> root)
        {
            Dictionary<string, object> json = root.GetJSON("susp", 10);
            this.suspension = SettingsSuspension.Parce(json);
        }

        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');

            stream.Append("\"susp\":");
            this.suspension.ToJSON(stream);

            stream.Append('}');
        }

        public CarSettings Clone()
        {
            // SettingsSuspension is a struct, so the clone gets its own copy and changing one does
            // not affect the other.
            return new CarSettings {
                suspension = this.suspension,
            };
        }
    }
}
