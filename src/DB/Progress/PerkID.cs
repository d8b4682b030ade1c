namespace DB.Progress
{
	// bit of the learned perks "state" in progress.sav and index of Perk.perks (30), in the order Perk.Load registers them
	public enum PerkID
	{
		/// <summary>
		/// Values are saved bit positions, so append new perks at the end and never reorder.
		/// </summary>
		shifter_T1,
		gearSwitch_bonus_T1,
		heatMaster_T1,
		fannyMan_T1,
		adrenalin_T1,
		battle_ardor_T1,
		fuel_capacity_T1,
		fuel_restore_T1,
		expa_bonus_T1,
		money_bonus_T1,
		shifter_T2,
		gearSwitch_bonus_T2,
		fuel_capacity_T2,
		fuel_restore_T2,
		expa_bonus_T2,
		money_bonus_T2,
		shifter_T3,
		gearSwitch_bonus_T3,
		fuel_capacity_T3,
		fuel_restore_T3,
		expa_bonus_T3,
		money_bonus_T3
	}
}
