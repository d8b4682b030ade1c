/*
 * Three progress loading results: success (0), notFound and error.
 */
namespace DB.Progress
{
	public enum LoadingResult
	{
		success,
		notFound,
		error
	}
}
