using LanteTra.Develop;

namespace LanteTra.UI
{
	/// <summary>
	/// Запись лога разработчика
	/// </summary>
	public class Report
	{
		public readonly string header;
		public readonly string content;
		public readonly ReportLevel level;

		/// <summary>
		/// All fields are read-only: a report does not change after it is created.
		/// </summary>
		public Report(string header, string content, ReportLevel level)
		{
			this.header = header;
			this.content = content;
			this.level = level;
		}
	}
}
