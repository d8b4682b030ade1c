/*
 * Passes when the shared current car reports the upgrade id read from "upgrade" as installed.
 */
using System;
using LanteTra.Common;
using System.Collections.Generic;

namespace DB.Conditions
{
	public class Car_UprgadeInstalled : Condition
	{
		private Int32 upgradeId;

		public Car_UprgadeInstalled (Dictionary<string, object> root)
		{
			upgradeId = root.GetInt("upgrade");
		}

		/// <summary>
		/// Condition.varCurrentCar must be assigned before Check runs.
		/// </summary>
		public override Boolean Check()
		{
			return Condition.varCurrentCar.GetUpgradeState (upgradeId);
		}
	}
}
