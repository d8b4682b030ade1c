using System;
using System.Collections.Generic;
using System.Globalization;
using LanteTra.DataProcess;
using UnityEngine;

namespace LanteTra.Common
{
	/// <summary>
	/// Reading of parsed JSON (Json.Parse): a missing or null value, or a missing object, gives the default
	/// </summary>
	public static class DictionaryExtension
	{
		public static int GetInt(this Dictionary<string, object> json, string name, int defaultValue = 0)
		{
			object value;
			if (json == null || !json.TryGetValue(name, out value) || value == null) { return defaultValue; }
			// Numbers and numeric text convert with '.' as the decimal point. A double is rounded
			// to even, so 2.5 gives 2. Non-numeric text throws.
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public static ulong GetInt64(this Dictionary<string, object> json, string name, ulong defaultValue = 0)
		{
			object value;
			if (json == null || !json.TryGetValue(name, out value) || value == null) { return defaultValue; }
			// A negative value throws OverflowException.
			return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(this Dictionary<string, object> json, string name, float defaultValue = 0f)
		{
			object value;
			if (json == null || !json.TryGetValue(name, out value) || value == null) { return defaultValue; }
			return Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}

		public static string GetString(this Dictionary<string, object> json, string name, string defaultValue = null)
		{
			object value;
			if (json == null || !json.TryGetValue(name, out value) || value == null) { return defaultValue; }
			// Numbers become text with '.' as the decimal point.
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static Dictionary<string, object> GetJSON(this Dictionary<string, object> json, string name)
		{
			object value = null;
			if (json != null) { json.TryGetValue(name, out value); }
			// A value that is not an object, such as an array or a number, also gives null.
			return value as Dictionary<string, object>;
		}

		/// <param name="defaultCapacity">when there is no such object: -1 gives null, else a new empty one</param>
		public static Dictionary<string, object> GetJSON(this Dictionary<string, object> json, string name, int defaultCapacity)
		{
			var result = json.GetJSON(name);
			// The new empty object is not stored into json.
			if (result == null && defaultCapacity >= 0) { result = new Dictionary<string, object>(defaultCapacity); }
			return result;
		}

		/// <param name="defaultJSON">JSON text parsed when there is no such object (null gives null)</param>
		public static Dictionary<string, object> GetJSON(this Dictionary<string, object> json, string name, string defaultJSON)
		{
			var result = json.GetJSON(name);
			// The default text is parsed again on each call; text that is not a JSON object gives
			// null.
			if (result == null && defaultJSON != null) { result = Json.Parse(defaultJSON) as Dictionary<string, object>; }
			return result;
		}

		/// <param name="defaultCapacity">when there is no such array: -1 gives null, else a new empty one</param>
		public static List<object> GetArray(this Dictionary<string, object> json, string name, int defaultCapacity = 0)
		{
			object value = null;
			if (json != null) { json.TryGetValue(name, out value); }
			var result = value as List<object>;
			// A value that is not an array gives the default, and the new list is not stored into
			// json.
			if (result == null && defaultCapacity >= 0) { result = new List<object>(defaultCapacity); }
			return result;
		}

		/// <param name="defaultCurve">a curve in the form of Common.CurveSerilize</param>
		public static AnimationCurve GetCurve(this Dictionary<string, object> json, string name, string defaultCurve = null)
		{
			// A null json or a missing name falls back to defaultCurve through GetString.
			return LanteTra.Tools.Unity.Common.CurveDeserealize(json.GetString(name, defaultCurve));
		}
	}

	/// <summary>
	/// Reading of parsed JSON arrays (an index out of the list or a null value gives the default), and random picks
	/// </summary>
	public static class ListExtension
	{
		public static int GetInt(this List<object> list, int index, int defaultValue = 0)
		{
			if (list == null || index < 0 || index >= list.Count || list[index] == null) { return defaultValue; }
			return Convert.ToInt32(list[index], CultureInfo.InvariantCulture);
		}

		public static ulong GetUlong(this List<object> list, int index, ulong defaultValue = 0)
		{
			if (list == null || index < 0 || index >= list.Count || list[index] == null) { return defaultValue; }
			return Convert.ToUInt64(list[index], CultureInfo.InvariantCulture);
		}

		public static float GetFloat(this List<object> list, int index, float defaultValue = 0f)
		{
			if (list == null || index < 0 || index >= list.Count || list[index] == null) { return defaultValue; }
			return Convert.ToSingle(list[index], CultureInfo.InvariantCulture);
		}

		/// <param name="defaultJSON">JSON text parsed when there is no object at index (null gives null)</param>
		public static Dictionary<string, object> GetJSON(this List<object> list, int index, string defaultJSON = null)
		{
			// An entry that is not an object gives the default as well.
			var result = list != null && index >= 0 && index < list.Count ? list[index] as Dictionary<string, object> : null;
			if (result == null && defaultJSON != null) { result = Json.Parse(defaultJSON) as Dictionary<string, object>; }
			return result;
		}

		public static int GetRandomIndex<T>(this List<T> list)
		{
			// The upper bound is exclusive. An empty list gives 0, so GetRandom and ExtrudeRandom
			// throw on it.
			return UnityEngine.Random.Range(0, list.Count);
		}

		public static T GetRandom<T>(this List<T> list)
		{
			return list[list.GetRandomIndex()];
		}

		/// <summary>
		/// Takes a random element out of the list
		/// </summary>
		public static T ExtrudeRandom<T>(this List<T> list)
		{
			int index = list.GetRandomIndex();
			T result = list[index];
			// RemoveAt shifts every later element down by one.
			list.RemoveAt(index);
			return result;
		}
	}
}
