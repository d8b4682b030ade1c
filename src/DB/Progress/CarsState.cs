/*
 * Load accepts the cars-state JSON but reads nothing from it.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra.Common;

namespace DB.Progress
{
	public static class CarsState {
		public static void Load( Dictionary<string, object> json )
		{
		}
	}
}
