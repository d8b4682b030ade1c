/*
 * Holds a name-to-text table filled from Unity text resources and answers lookups, reporting
 * missing names to DevTools and Metrics. ParceText reads lines made of a name, a space and the
 * text. A later definition of a name overwrites an earlier one, and Clear empties the table but
 * keeps the prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using LanteTra.Develop;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LanteTra
{
	public static class Localization
	{
		private static Dictionary<string, string> localString;

		static Localization()
		{
			localString = new Dictionary<string, string>(300);
		}

		/// <summary>
		/// A missing name returns "#UNDEF#" and logs a warning plus an "issue" event tagged with
		/// the prefix from the last ParceResourceFolder call.
		/// </summary>
		public static string GetString(string name)
		{
			if (localString.ContainsKey(name))
				return localString[name];

			DevTools.Report("Local string '" + name + "' undefined", string.Empty, ReportLevel.warning);
			Metrics.LogEvent("issue", new MetricEventParam("local", _prefix + "_" + name));

			return "#UNDEF#";
		}
		/// <summary>
		/// Uses string.Format, so a template with placeholders beyond the given arguments throws a
		/// FormatException.
		/// </summary>
		public static string GetFormatetString(string templateName, params object[] obj)
		{
			if (localString.ContainsKey(templateName))
				return string.Format(localString[templateName], obj);

			DevTools.Report("Local template " + templateName + " undefined", string.Empty, ReportLevel.warning);

			return "#UNDEF#";
		}

		public static string GetFormatetString(string templateName, NumberFormatInfo format, params object[] obj)
		{
			if (localString.ContainsKey(templateName))
				return string.Format(format, localString[templateName], obj);

			DevTools.Report("Local template " + templateName + " undefined", string.Empty, ReportLevel.warning);

			return "#UNDEF#";
		}

		public static string GetStringOrNull(string name)
		{
			if (localString.ContainsKey(name))
				return localString[name];
			else
				return null;
		}

		public static bool StringExists(string name)
		{
			return localString.ContainsKey(name);
		}

		private static string _prefix;
		public static string prefix { get { return _prefix;}  }

		public static void Clear()
		{
			localString.Clear();
		}

		/// <summary>
		/// The prefix is stored before loading. Each asset is parsed and then unloaded, so a name
		/// defined in several files keeps the text of whichever file is parsed last.
		/// </summary>
		public static void ParceResourceFolder(string prefix, string path)
		{
			_prefix = prefix;
			TextAsset[] files = Resources.LoadAll<TextAsset>(path);
			foreach (TextAsset ta in files)
			{
				ParceText(ta.text);
				Resources.UnloadAsset(ta);
			}
		}

		public static void ParceResourceFile(string path)
		{
			TextAsset file = Resources.Load<TextAsset>(path);
			ParceText(file.text);
			Resources.UnloadAsset(file);
		}

		#region file parceines

		private static void ParceText(string input)
		{
			// Splits on CRLF, LF or a lone CR. The loop skips lines under 3 characters, lines
			// starting with '#' and lines with no space after the first character, and it also
			// skips entries whose text is empty or "#undef".
			string[] lines = Regex.Split(input, "\\r?\\n|\\r");
			string currentString = null;
			for (int i = 0; i < lines.Length; i++)
			{
				string lineStr = lines[i];
				//ignore line shorter then 3 characters
				if (lineStr.Length < 3)
					continue;
				//ignore comentaries
				if (lineStr[0] == '#')
					continue;

				//perseforming name
				int nameEnd = lineStr.IndexOf(' ');
				if (nameEnd <= 0)
					continue;

				string name = lineStr.Substring(0, nameEnd);
				//perseforming contents
				string contet = lineStr.Substring(nameEnd).Trim();
				if (string.IsNullOrEmpty(contet) || (contet == "#undef"))
					continue;

				//if multiline line
				if (name == "->")
				{
					// A line named "->" adds its text on a new line to the last defined name, so
					// "TITLE Hello" followed by "-> World" gives "Hello\nWorld"; skipped lines do
					// not change that name.
					if(currentString != null && localString.ContainsKey(currentString))
						localString[currentString] = localString[currentString] + '\n' + contet;
					else
						DevTools.Report("Localization multyline error ","Last name: "+currentString, ReportLevel.warning);
				}
				else
				{
					localString[name] = contet;
					currentString = name;
				}
 
			}

		}

		#endregion
	}
}
