/*
 * One key of a light track along a distance, holding a direction and a colour. SetNext stores the
 * span and the differences to the following key. Interpolate then turns an offset inside that span
 * into a blended colour and a normalized direction. Until SetNext runs, the differences are zero
 * and lengthInvert is 1, so Interpolate just returns the key's own values. ParseJSON and ToJSON
 * use "pos", "dir" and "col", with the vectors written as colon-separated numbers.
 */
using System;
using LanteTra.Common;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using UnityEngine;

namespace DB
{
	public struct LightSegment
	{
		public Color startColor;
	
		public float startPosition;
		
		public Vector3 startDirection;
		
		public float length;
		
		private float lengthInvert;
		
		public static LightSegment GetDefault()
		{
			return new LightSegment () 
			{
				startColor = Color.white, 
				startPosition = 0, 
				lengthInvert = 1, 
				startDirection = Vector3.down
			};
		}
		
		/// <summary>
		/// If both keys share a position, length is 0 and the float division gives an infinite
		/// inverse.
		/// </summary>
		public void SetNext(LightSegment to)
		{
			length = to.startPosition - startPosition;
			lengthInvert = 1F / length;
			
			deltaDirection = to.startDirection - startDirection;
			
			deltaColor = to.startColor - startColor;
		}
		
		private Color deltaColor;
		
		private Vector3 deltaDirection;
		
		/// <summary>
		/// Offset 5 in a span of 10 gives prc 0.5. Blending down (0,-1,0) toward (1,0,0) gives
		/// (0.5,-0.5,0), which becomes about (0.707,-0.707,0) after normalizing; colour is not
		/// clamped.
		/// </summary>
		public void Interpolate(float progress, out Vector3 dir, out Color color)
		{
			float prc = progress * lengthInvert;
			
			dir = startDirection + prc * deltaDirection;
			
			color = startColor + prc * deltaColor;
			
			dir.Normalize();
		}
		
		public static LightSegment ParseJSON(Dictionary<string,object> root)
		{
			LightSegment seg  = new LightSegment ();
			
			// Without "pos", the key sits at distance 1.
			seg.startPosition = root.GetFloat("pos", 1);
		
			// A missing "col" uses the three-part default and gives black. A value with the wrong
			// number of parts gives white, and a part that fails to parse becomes 1.
			String[] rowData = root.GetString ("col", "0:0:0").Split(':');
			
			if(rowData.Length != 3)
				seg.startColor = Color.white;
			else{
				
				if(!float.TryParse(rowData[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seg.startColor.r))
					seg.startColor.r = 1;
							 
				if(!float.TryParse(rowData[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seg.startColor.g))
					seg.startColor.g = 1;
				
				if(!float.TryParse(rowData[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seg.startColor.b))
					seg.startColor.b = 1;
				
				seg.startColor.a = 1;
			}
			
			// A missing "dir" gives a zero vector, which Normalize leaves at zero. A wrong number
			// of parts gives straight down.
			rowData = root.GetString ("dir", "0:0:0").Split(':');
			
			if(rowData.Length != 3)
				seg.startDirection = Vector3.down;
			else{
				
				if(!float.TryParse(rowData[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seg.startDirection.x))
					seg.startDirection.x = 0;
							 
				if(!float.TryParse(rowData[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seg.startDirection.y))
					seg.startDirection.y = -1;
				
				if(!float.TryParse(rowData[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seg.startDirection.z))
					seg.startDirection.z = 0;
			}
			
			seg.lengthInvert = 1;
			
			return seg;
		}
		
		/// <summary>
		/// Direction and colour are written with three decimals and without alpha, so a round trip
		/// rounds them and ParseJSON resets alpha to 1. Position uses full invariant formatting.
		/// </summary>
		public void ToJSON(StringBuilder stream)
		{
			stream.Append ("{");
			
			stream.Append ("\"pos\":").Append (startPosition.ToString (CultureInfo.InvariantCulture));

			stream.Append (",\"dir\":\"").Append (startDirection.x.ToString ("0.000", CultureInfo.InvariantCulture) + ":" 
				                                                        + startDirection.y.ToString ("0.000", CultureInfo.InvariantCulture) + ":" 
				                                                        + startDirection.z.ToString ("0.000", CultureInfo.InvariantCulture)).Append ('\"');
		
			stream.Append (",\"col\":\"").Append (startColor.r.ToString ("0.000", CultureInfo.InvariantCulture) + ":" 
			                                                            + startColor.g.ToString ("0.000", CultureInfo.InvariantCulture) + ":" 
			                                                            + startColor.b.ToString ("0.000", CultureInfo.InvariantCulture)).Append ('\"');	
			
			stream.Append ("}");
		}
	}
}
