/*
 * Holds an ordered list of light keys and publishes the direction and colour for a distance as
 * global shader vectors. Init links each key to the next and caches the first key. UpdateLights
 * searches backward or forward from the cached key, so nearby distances on successive calls need
 * little scanning. Instances come only from CreateNew, with one default key, or from ParseJSON.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;
using LanteTra;

namespace DB
{
	public class MapLightsData
	{
		private List<LightSegment> segments;
		
		private LightSegment lastSegment;
		
		private Int32 lastSegmentIndex;
		
		private MapLightsData()
		{}
		
		private void Init()
		{
			for(int i = 0; i < segments.Count - 1; i++)
			{
				LightSegment me = segments[i];
				LightSegment to = segments[i+1];
				
				me.SetNext(to);
				
				// LightSegment is a struct, so the changed copy has to be written back.
				segments[i] = me;
			}
			
			// At least one segment is required, because index 0 is read here.
			lastSegment = segments[0];
			lastSegmentIndex = 0;
		}
		
		/// <summary>
		/// Example with keys at 0, 10 and 20 and the cache at index 0: distance 15 gives offset 15,
		/// which exceeds length 10. The forward scan then takes index 1 with offset 5. At distance
		/// 25 the last key has length 0 and offset 0, so values hold at its start. Below the first
		/// key, the backward scan settles on index 0 with offset 0.
		/// </summary>
		public void UpdateLights(float distance)
		{	
			float deltaDistanceInSegment = distance - lastSegment.startPosition;
			
			if(deltaDistanceInSegment < 0)
			{
				for(int i = lastSegmentIndex - 1; i >= 0; i--)
				{
					LightSegment seg = segments[i];
					
					if(seg.startPosition <= distance)
					{	
						deltaDistanceInSegment = distance - seg.startPosition;
						
						lastSegmentIndex = i;
						lastSegment = seg;
						break;
					}else if(i == 0)
					{
						deltaDistanceInSegment = 0;
						
						lastSegmentIndex = i;
						lastSegment = seg;
						break;
					}
				}
			}
			
			if(lastSegment.length < deltaDistanceInSegment)
			{
				for(int i = lastSegmentIndex + 1; i < segments.Count; i++)
				{
					LightSegment seg = segments[i];
					
					if(seg.startPosition + seg.length >= distance)
					{	
						deltaDistanceInSegment = distance - seg.startPosition;
						
						lastSegmentIndex = i;						
						lastSegment = seg;
						break;
					}else if(i == segments.Count - 1)
					{
		
						deltaDistanceInSegment = 0;
						
						lastSegmentIndex = i;
						lastSegment = seg;
						break;
					}
				}
			}

			Vector3 direction;
			Color color;
			
			lastSegment.Interpolate(deltaDistanceInSegment, out direction, out color);
			
			// These are global shader properties, so every material reading db_lightDirection or
			// db_lightColor is affected.
			Shader.SetGlobalVector ("db_lightDirection", direction);
			Shader.SetGlobalVector ("db_lightColor", color);
		}

		
		/// <summary>
		/// Writes {"dinamyc":{"segments":[…]}}, the shape that ParseJSON reads.
		/// </summary>
		public void ToJSON(StringBuilder stream)
		{
			stream.Append ("{");
			
			stream.Append ("\"dinamyc\":{");
			
			stream.Append ("\"segments\":[");
			
			for(int i = 0; i < segments.Count; i++)
			{
				LightSegment seg = segments[i];
				
				if(i != 0)
					stream.Append(",");
				
				seg.ToJSON(stream);
			}
			stream.Append ("]");
			
			stream.Append ("}");
			
			stream.Append ("}");
		}

		public static MapLightsData CreateNew()
		{
			MapLightsData loightsData = new MapLightsData ();
			
			loightsData.segments = new List<LightSegment>(10);
			
			loightsData.segments.Add(LightSegment.GetDefault());
			
			loightsData.Init();
			
			return loightsData;
		}
		
		public static MapLightsData ParseJSON(Dictionary<string,object> root)
		{
			MapLightsData result = new MapLightsData ();
			
			Dictionary<string,object> dinamyc = root.GetJSON("dinamyc");
			
			List<object> segStore = dinamyc.GetArray("segments", 10);
			
			result.segments = new List<LightSegment>(segStore.Count);
			
			for(int i = 0; i < segStore.Count; i++)
			{
				Dictionary<string,object> segmentAsObject = segStore.GetJSON(i);				
				
				// Entries that aren't JSON objects become default keys, so the list keeps the
				// array's length.
				LightSegment segment = segmentAsObject != null ? 
					LightSegment.ParseJSON(segmentAsObject) : LightSegment.GetDefault();
				
				result.segments.Add(segment);
			}
			
			result.Init();
			
			return result;
		}
	}
}
