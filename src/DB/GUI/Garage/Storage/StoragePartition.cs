/*
 * Three storage partitions: resources (0), boosters and chasts.
 */
namespace DB.GUI.Garage.Storage
{
	public enum StoragePartition
	{
		resources,
		boosters,
		chasts
	}
}
