/*
 * Base for boolean checks built from JSON. ParceJSON picks a subclass from the "type" string, uses
 * "always" when it is missing, and throws on an unknown type. varCurrentCar is shared static state
 * read by upgrade checks.
 */
using System;
using LanteTra.Common;
using System.Collections.Generic;

namespace DB.Conditions
{
	public abstract class Condition
	{
		public static Cars.Car varCurrentCar;

		public abstract Boolean Check ();

		protected Condition ()
		{
		}


		public static Condition ParceJSON(Dictionary<string,object> root)
		{
			String type = root.GetString("type", "always");

			switch(type)
			{
				case "upgradeSet": return new Car_UprgadeInstalled(root);
				case "always": return new Always();
				case "resource": return new Storage_Resource(root);
				case "res_opened": return new ResourceOpened(root);
			}

			throw new Exception("Unknown condition '"+type+"'");
		}
	}
}
