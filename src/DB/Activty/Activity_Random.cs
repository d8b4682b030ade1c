/*
 * A random race activity offset from the ladder step. ToJSON writes type, length, seed and offset
 * as bare fields without braces, and ParceJSON reads those same four keys back.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Activty
{
	/// <summary>
	/// Случайная гонка. ladderOffset - сдвиг сложности относительно ступени лестницы
	/// </summary>
	public class Activity_Random : Activity
	{
		public int ladderOffset;

		public Activity_Random(int ladderOffset)
		{
			this.ladderOffset = ladderOffset;
		}

		public void ToJSON(StringBuilder stream)
		{
			stream.Append("\"type\":").Append((int)raceDefinition.type);
			stream.Append(",\"length\":").Append((int)raceDefinition.length);
			stream.Append(",\"seed\":").Append(randomSeed);
			stream.Append(",\"offset\":").Append(ladderOffset);
		}

		public void ParceJSON(Dictionary<string, object> root)
		{
			// Builds a fresh definition from the stored integers instead of reusing a shared
			// preset.
			raceDefinition = new RaceDefinition((RaceType)root.GetInt("type"), (RaceLength)root.GetInt("length"));
			randomSeed = root.GetInt("seed");
			ladderOffset = root.GetInt("offset");
		}
	}
}
