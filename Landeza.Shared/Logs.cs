namespace Landeza.Shared.Data
{
    public class ViewLanguage
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// Two-letter code, e.g. "en".
        /// </summary>
        public string International2Code { get; set; } = "";
    }

    /// <summary>
    /// One entry of the server log.
    /// </summary>
    public class ViewLog
    {
        public string Id { get; set; } = "";
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Debug, Information, Warning, Error or Fatal.
        /// </summary>
        public string Level { get; set; } = "";
        public string RenderedMessage { get; set; } = "";
        public string? SourceContext { get; set; }
        public string? Exception { get; set; }
    }
}

namespace Landeza.Shared.LogsModels
{
    public class LogType
    {
        /// <summary>
        /// A log level, or "All".
        /// </summary>
        public string Type { get; set; } = "";
    }

    /// <summary>
    /// The admin's log filter; also the body that deletes the logs older than DeleteBeforeDate.
    /// </summary>
    public class LogsFilter
    {
        public string? Search { get; set; }
        public int[] MaxRecords { get; set; } = [100, 500, 1000, 5000];
        public int CurrentMaxRecords { get; set; } = 100;
        public string? CurrentLogType { get; set; }
        public IReadOnlyList<LogType> LogTypes { get; set; } = [];
        public DateTime DeleteBeforeDate { get; set; } = DateTime.Today.AddMonths(-1);
    }
}
