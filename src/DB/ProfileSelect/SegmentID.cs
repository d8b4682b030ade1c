/*
 * Two profile segment ids: test_segment (0) and test_segment_2 (1).
 */
namespace DB.ProfileSelect
{
	public enum SegmentID
	{
		test_segment,
		test_segment_2
	}
}
