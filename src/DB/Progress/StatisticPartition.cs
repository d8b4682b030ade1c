/*
 * Statistic partitions; resource, value 0, is the only member.
 */
namespace DB.Progress
{
	public enum StatisticPartition
	{
		resource
	}
}
