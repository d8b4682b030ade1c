using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Race
{
	// an opponent: his name and the ladder steps he races on ("opponents" of a region)
	public struct DriverDescription
	{
		public string name;
		public int stageMin;
		public int stageMax;

		public DriverDescription(string name)
		{
			this.name = name;
			stageMin = 0;
			stageMax = 0;
		}

		/// <summary>
		/// Overwrites all three fields from one JSON entry. stageMin and stageMax bound the stages
		/// this opponent races on.
		/// </summary>
		public void ParseJSON(Dictionary<string, object> json)
		{
			name = json.GetString("name");
			stageMin = json.GetInt("stageMin");
			stageMax = json.GetInt("stageMax");
		}
	}
}
