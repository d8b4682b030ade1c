/*
 * A named time marker written as {"time":t,"name":"…"}. ToJSON leaves out the name only when it is
 * null, and ParseJSON turns a missing name into an empty string.
 */
using System;
using System.Text;
using LanteTra.Common;
using System.Collections.Generic;

namespace DB
{
	public struct PositionEvent
	{
		public float time;
		
		public String name;

		public PositionEvent(float time, String name)
		{
			this.time = time;
			this.name = name;
		}

		public void ToJSON(StringBuilder stream)
		{
			stream.Append ("{");
			
			// The invariant culture keeps a dot as the decimal separator whatever the system
			// locale is.
			stream.Append ("\"time\":").Append (time.ToString (System.Globalization.CultureInfo.InvariantCulture));
			
			if(name != null)
				stream.Append (",\"name\":\"").Append (name).Append ("\"");
			
			stream.Append ("}");
		}
		
		public static PositionEvent ParseJSON(Dictionary<string,object> root)
		{
			return new PositionEvent() {
				time = root.GetFloat("time"),
				name = root.GetString("name", String.Empty)
			};
		}
	}
}
