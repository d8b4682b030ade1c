/*
 * A reward line with an icon, a name, money and expa. The constructor's cogs argument is stored as
 * expa.
 */
using UnityEngine;

namespace DB.Race{
	public struct RewardItem{
		public string icon;
		public string name;

		public int	money;
		public int	expa;

		public bool isPercent;

		public RewardItem (string icon, string name, int money, int cogs, bool isPercent = false)
		{
			this.icon = icon;
			this.name = name;
			this.money = money;
			this.expa = cogs;
			this.isPercent = isPercent;
		}
	}
}
