/// <summary>
/// Labels currency flows, each member marked as incoming or outgoing.
/// </summary>
public enum CurrencyStream
{
	unknown_In,
	unknown_Out,
	in_level_up,
	in_quest,
	in_race_reward,
	in_silver_convert,
	out_booster_craft,
	out_car_paint_open,
	out_car_styling_open,
	out_car_upgrade_install,
	out_resource_craft,
	out_rims_buy
}
