/*
 * Three game features: race_expert_mode (0), race_rollon_mode and stylingPartition.
 */
namespace DB.Progress.MetaData
{
	public enum GameFeature
	{
		race_expert_mode,
		race_rollon_mode,
		stylingPartition
	}
}
