/*
 * Holds a car's look: per-slot styling variant IDs, body and wheel paints, two wheel models and an
 * aerography ID. Parse restores these values from saved JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.Common;
using LanteTra.Develop;
using LanteTra.DataProcess;

namespace DB.Cars
{
	public class CarStyling
	{
		public int[] currentStyling;
		public int  paintBody;
		public int  paintWheels;
		public int  paintWheels2;

		public int wheelModel;
		public int wheelModel2;
		public int aerographyID;

		public static CarStyling Parse(Dictionary<string, object> root) {
			CarStyling result = new CarStyling();
			List<object> variants = root.GetArray("currentVariants", -1);
			int c = variants.Count;
			// At most seven saved variants are copied. The array has eight slots, and any slot not
			// copied stays 0.
			if(c > 7) c = 7;
			for (int i = 0; i < c; i++) {
				result.currentStyling[i] = variants.GetInt(i, 0);
			}
			result.paintBody = root.GetInt("paintBody", 0);
			result.paintWheels = root.GetInt("paintWheel", 0);
			// The second wheel paint and second wheel model fall back to the first when absent, so
			// data with a single value yields matching pairs.
			result.paintWheels2 = root.GetInt("paintWheel2", result.paintWheels);
			result.aerographyID = root.GetInt("aerography", -1);

			result.wheelModel = root.GetInt("wheel", 1);
			result.wheelModel2 = root.GetInt("wheel2", result.wheelModel);
			return result;
		}

		public CarStyling() {
			this.currentStyling = new int[8];  
		}
	}
}
